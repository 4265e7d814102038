/*
 * Swaps the button's sprite name between pressImage and normalImage as press events arrive through
 * OnPress, and ignores presses while the component is disabled.
 */
using UnityEngine;

/// <summary>
/// ボタンアニメスクリプト
/// NGUIのButtonアニメーションはちょっとだめらしい。スプライトが欠けちゃいます。手動で作ります。
/// ボタンGameObjectにつけてください。
/// </summary>
public class AniButtonPress : MonoBehaviour {
	public string normalImage;// 通常時のスプライト名
	public string pressImage;// 押された時のスプライト名

	private UISprite sprite;

	void Start () {
		sprite = GetComponent<UISprite>();
	}

	public void OnPress (bool isPressed){
		if (!enabled) return;
		if (isPressed) {
			sprite.spriteName = pressImage;
		} else {
			sprite.spriteName = normalImage;
		}
	}

}
