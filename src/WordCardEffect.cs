/*
 * Plays a 21-frame pop effect: frames 0 to 15 grow the sprite from zero to full size while fading
 * it in, and frames 16 to 20 fade it out.
 */
using UnityEngine;
using System.Collections;

public class WordCardEffect : MonoBehaviour {
    private const int DIMENSION_X = 336;
    private const int DIMENSION_Y = 312;
    private const int ANIMATION_FRAME = 21;
    private const float SIZE_UP_MAX = 15f;
    private UISprite sprite;

    private void Start() {
        sprite = GetComponent<UISprite>();
    }

    private void OnDisable() {
        sprite.alpha = 0;
    }

    public void ShowEffect() {
        StartCoroutine(EffectAnimation());
    }

    private IEnumerator EffectAnimation() {
        for (int i = 0; i < ANIMATION_FRAME; i++) {
            if (i <= SIZE_UP_MAX) {
                // At i = 5, alpha is 5/15 ≈ 0.33, width 112 and height 104.
                sprite.alpha = i / SIZE_UP_MAX;
                sprite.width = (int)(DIMENSION_X * (i / SIZE_UP_MAX));
                sprite.height = (int)(DIMENSION_Y * (i / SIZE_UP_MAX));
            } else {
                sprite.alpha -= 0.2f;
            }
            yield return null;
        }
    }
}
