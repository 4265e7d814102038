/*
 * Lays out one title sprite in a horizontal scroll row, shrinking and shifting it as the row
 * scrolls. SetInfo must run before Resize, since it stores the manager and mode, sets the atlas
 * and sprite name, and fixes the item's base x at idx times scrollViewWidth. Resize scales the
 * sprite by its distance from the scroll position, and SetWord hands the index back to the
 * manager.
 */
using UnityEngine;

public class WordTitleItem : MonoBehaviour {
	private const float POSITION_Y_ADJUST_FACTOR = 50f;
	public int wordIdx;

	private WordTitleManager manager;
	private WordMode wordMode;
	private float orgPositionX;

	private UISprite sprite;
	private BoxCollider curCollider;

	public void SetInfo(WordTitleManager manager, WordMode wordMode, int idx) {
		this.manager = manager;
		this.wordMode = wordMode;
		this.wordIdx = idx;

		sprite = GetComponentInChildren<UISprite>();
		sprite.atlas = AtlasManager.Instance.GetWordTitleAtlas(wordMode, idx);

		if(wordMode.wordType == "subjectword" || idx <= 1)
			sprite.atlas.spriteMaterial.mainTexture = ResourceLoader.GetWordTitle(wordMode, idx);

		// Names use the one-based index, so prefix "c" and idx 0 give "c_t_01".
		string name = wordMode.prefix + "_t_" + (idx + 1).ToString("00");
		sprite.spriteName = name;
		this.name = name;

		sprite.MakePixelPerfect();

		orgPositionX = idx * wordMode.scrollViewWidth;
		curCollider = sprite.GetComponent<Collider>() as BoxCollider;
	}

	public void SetCollider(bool enabled) {
		if(sprite == null) {
			sprite = GetComponentInChildren<UISprite>();
		}
		if(curCollider == null) {
			curCollider = sprite.GetComponent<Collider>() as BoxCollider;
		}
		curCollider.enabled = enabled;
	}

	private void SetWord() {
		// Only a sprite at its full image width opens the card; any smaller one calls SetWordTitle
		// instead.
		if(sprite.width == wordMode.imageWidth) {
			manager.SetWordCard(wordIdx);
		} else {
			manager.SetWordTitle(wordIdx);
		}
	}

	public void Resize(float curPosition) {
		// With scaleFactor 270, a distance of 135 gives 0.5 and any distance of 270 or more gives
		// 0.
		float scale = GetScale(Mathf.Abs(orgPositionX + curPosition));
		float tmpScale = Mathf.Max(scale, 0.25f);

		sprite.width = (int) (wordMode.imageWidth * tmpScale);
		sprite.height = (int) (wordMode.imageHeight * tmpScale);

		// Smaller sprites are lowered, so tmpScale 0.5 moves the sprite down by 25.
		float sizeAdjustPositionY = tmpScale < 1 ? (POSITION_Y_ADJUST_FACTOR - POSITION_Y_ADJUST_FACTOR * tmpScale) : 0;
		float adjustPositionX = GetAdjustPositionX(scale);

		if(Mathf.Abs(curPosition) > orgPositionX) {
			adjustPositionX = -adjustPositionX;
		}

		transform.localPosition = new Vector3(orgPositionX, 0, 0);
		sprite.transform.localPosition = new Vector3(adjustPositionX, -sizeAdjustPositionY, 0);

		curCollider.center = new Vector3(curCollider.center.x, sizeAdjustPositionY, curCollider.center.z);
		curCollider.size = new Vector3(sprite.width + 20, curCollider.size.y, curCollider.size.z);
	}

	private float GetAdjustPositionX(float scale) {
		if(wordMode.wordType == "subjectword") {
			return (1 - scale) * -150;
		} else {
			if(scale < 0.4f) {
				return -140 * (0.4f - scale);
			} else if(scale < 0.7f) {
				return 13.500001f - (0.7f - scale) * 45;
			} else if(scale < 1f) {
				return (1f - scale) * 45;
			} else {
				return 0;
			}
		}
	}

	private float GetScale(float posX) {
		return Mathf.Max(wordMode.scaleFactor - posX, 0) / wordMode.scaleFactor;
	}
}
