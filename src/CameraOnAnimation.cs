/*
 * Starts on its own in Start and loops a two-frame sprite animation, swapping frames every 0.3
 * seconds for as long as the component runs.
 */
using UnityEngine;
using System.Collections;

public class CameraOnAnimation : MonoBehaviour {
    UISprite sprite;

    IEnumerator Start() {
        sprite = GetComponent<UISprite>();
        yield return null;
        bool aniFlag = true;
        while (true) {
            yield return new WaitForSeconds(0.3f);
            if (aniFlag) {
                sprite.spriteName = "ani_camera_01_242,225";
            } else {
                sprite.spriteName = "ani_camera_02_242,225";
            }
            aniFlag = !aniFlag;
        }
    }
}
