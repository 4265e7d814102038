/*
 * Base behaviour shared by the popups. Subclasses call SetPopupManager to record the manager, then
 * load a background either through the image cache via SetTexture or directly from ResourceLoader.
 * A cached load hides the texture and starts a coroutine that waits delay seconds, then raises the
 * sprites panel's alpha by 0.01 each frame. Close either asks the manager to remove the GameObject
 * or destroys it directly.
 */
using UnityEngine;
using System.Collections;

public class CommonPopup : MonoBehaviour {
    protected PopupManager manager;
    public UITexture background;
    public UIPanel sprites;
    public bool popupSizeUp;
    public float delay = 0.5f;

    protected bool isRemovablePopup = true;

    protected void SetPopupManager(PopupManager popupManager, Texture fontTexture){
        manager = popupManager;
        if(fontTexture != null){
        }
    }

    protected void SetBackground(string bgPath){
        SetTexture(background, bgPath);
    }
    
    protected void SetBackgroundForResource(string bgPath){
        background.mainTexture = ResourceLoader.GetTexture(bgPath);
        background.alpha = 1;
        background.MakePixelPerfect();
    }

    protected void SetTexture(UITexture texture, string imagePath){
        if(imagePath == null){
            return;
        }
        if(texture.mainTexture != null){
            return;
        }
        // Hidden until the cached image arrives; the early return above means a texture that is
        // already set keeps its first image.
        texture.alpha = 0;
        Util.GetCacheImage(texture, imagePath, popupSizeUp);
        FadeInSprites();
    }

    protected void FadeInSprites(){
        StartCoroutine(ShowSprites());
    }

    private IEnumerator ShowSprites(){
        if(sprites == null){ 
            yield break;
        }
        // A panel that is already visible is left alone, so repeated calls don't restart the fade.
        if(sprites.alpha > 0){
            yield break;
        }
        sprites.alpha = 0;
        yield return new WaitForSeconds(delay);
        // Roughly 100 frames after the delay, so about 1.7 seconds at 60 fps.
        while(sprites.alpha < 1){
            yield return null;
            sprites.alpha += 0.01f;
        }
    }

    public virtual void Close(){
        Close(false);
    }

    public void Close(bool managerClose){
        // Destroys directly when managerClose is true or no manager is set; otherwise removal goes
        // through the manager.
        if(!managerClose && manager != null){
            manager.RemovePopup(gameObject);
        }else{
            Util.DestroyGameObjects(gameObject);
        }
    }

    public bool RemovablePopup(){
        return isRemovablePopup;
    }
}
