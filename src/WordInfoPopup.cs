/*
 * Yes/no dialog whose background is chosen by isDelete. Each button runs the matching executer
 * action, asks the word manager to close the popup, and then unloads the background texture.
 */
using UnityEngine;

public class WordInfoPopup : MonoBehaviour {

    public UITexture background;
    
    private IInfoExecuter executer;
    private WordManager wordManager;
    
    public void SetInfos(WordManager wordManager, bool isDelete, IInfoExecuter executer){
        gameObject.SetActive(true);
        // Kept invisible while the texture is swapped and resized.
        background.alpha = 0;
        background.mainTexture = ResourceLoader.GetWordInfoPopup(isDelete);
        background.MakePixelPerfect();
        background.alpha = 1;
        this.executer = executer;
        this.wordManager = wordManager;
    }
    
    void ClickYes(){
        executer.ExecuteYes();
        wordManager.CloseInfoPopup();
        Resources.UnloadAsset(background.mainTexture);
    }
    
    void ClickNo(){
        executer.ExecuteNo();
        wordManager.CloseInfoPopup();
        Resources.UnloadAsset(background.mainTexture);
    }
}
