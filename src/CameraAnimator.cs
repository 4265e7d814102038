/*
 * Toggles a camera indicator: SetActive enables or disables its collider, texture and sprite
 * together, and while active a coroutine swaps the sprite between two frames every half second
 * until SetActive(false) stops all coroutines.
 */
using UnityEngine;
using System.Collections;

public class CameraAnimator : MonoBehaviour {
    UITexture texture;
    public UISprite sprite;
    
    public void SetActive(bool isActive) {
        GetComponent<Collider>().enabled = isActive;

        // The UITexture is looked up on the first call and cached.
        if (texture == null) {
            texture = GetComponent<UITexture>();
        }

        texture.enabled = isActive;
        sprite.enabled = isActive;

        if (isActive) {
            StartCoroutine(StartAnimation());
        } else {
            StopAllCoroutines();
        }

    }

    IEnumerator StartAnimation() {
        bool aniFlag = true;
        while (true) {
            yield return new WaitForSeconds(0.5f);
            if (aniFlag) {
                sprite.spriteName = "ani_camera_01_242,225";
            } else {
                sprite.spriteName = "ani_camera_02_242,225";
            }
            aniFlag = !aniFlag;
        }
    }
}
