/*
 * Plays a fade-and-grow animation when clicked, ignoring further clicks until it ends, then
 * restores full alpha and unit scale.
 */
using UnityEngine;
using System.Collections;

public class AniButton : MonoBehaviour {

    const float FRAME_COUNT = 20.0f;

    bool isPlaying = false;

    void OnClick() {
        if (isPlaying) { return; }
        isPlaying = true;
        StartCoroutine(ClickAnimation());
    }

    UIWidget widget;

    IEnumerator ClickAnimation() {
        if (widget == null) { widget = gameObject.GetComponent<UIWidget> (); }

        float alphaStep = 0.05f;
        // Over 20 frames alpha drops by 0.05 each, 1.0 in total, while scale compounds by 1.05,
        // ending about 2.65 times larger.
        for (int i = 0; i < FRAME_COUNT; i++) {
            if (widget != null) { widget.alpha -= alphaStep; }
            transform.localScale *= 1.0f + alphaStep;
            yield return null;
        }

        if (widget != null) { widget.alpha = 1.0f; }
        transform.localScale = Vector3.one;
        isPlaying = false;
    }
}
