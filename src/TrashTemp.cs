/*
 * Shows one sprite while the object is held down and another once the press ends.
 */
using UnityEngine;

public class TrashTemp : MonoBehaviour
{
    UISprite sprite;

    void Start()
    {
        sprite = GetComponent<UISprite>();
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
            sprite.spriteName = "btn_b02_on_895,11";
        else
            sprite.spriteName = "btn_b01_off_895,11";
    }
}
