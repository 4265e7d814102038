/*
 * Shows one word card as a texture and flips it by stepping its x scale out and back, swapping
 * what is shown at the midpoint. SetWord clears the previous word's textures and starts
 * SetCacheData, which loads the front image and then the back from local files. LoadEnd turns true
 * in the back-image callback, or at once when there is nothing to load. Ordinary cards swap
 * between the textures in imgList; user cards instead toggle the photo, background and name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WordCard : MonoBehaviour {

	private const int ANIMATION_FRAME = 20;

	public bool isUserCard;
	public UILabel photoName;

    private UISprite sprite;
    public UITexture texture;
    public UISprite cardBg;

    public List<Texture> imgList = new List<Texture>();

    public bool LoadEnd { get; set; }

    private void Start()
    {
		texture.enabled = true;
		if (cardBg != null) 
        {    
            cardBg.enabled = false;
        }
    }

	public void Inactive() {
		texture.alpha = 0;
	}

    public void ChangeCard(bool isOpenCard)
    {
        StartCoroutine(ChangeCardAnimation(isOpenCard));
    }
    
    private IEnumerator ChangeCardAnimation(bool isOpenCard)
    {
       yield return new WaitForSeconds(.2f);

       float cardPosX = .1f;
       // Non-user cards and closing user cards use -0.1: x scale goes from 1 to 0 over 10 frames,
       // then back to 1. An opening user card uses 0.1 and goes from 1 to 2 and back.
       cardPosX = isUserCard && isOpenCard ? cardPosX : -cardPosX;

        for (int i = 0; i < ANIMATION_FRAME; i++)
        {
            if (i < ANIMATION_FRAME / 2)
            {
                if (isUserCard)
                {
                    this.transform.localScale += new Vector3(cardPosX, 0, 0);
                }
                else
                {
                    this.transform.localScale += new Vector3(cardPosX, 0, 0);
                }
            }
            else
            {
                if (i == ANIMATION_FRAME / 2)
                {
                    if (isUserCard)
                    {
						texture.enabled = !texture.enabled;
						if (cardBg != null) {
                            cardBg.enabled = !cardBg.enabled;
                        }

                        photoName.enabled = !photoName.enabled;
                    }
                    else
                    {
                        // imgList[0] is the front texture and [1] the back, in the order
                        // SetCacheData adds them.
                        texture.mainTexture = imgList[isOpenCard ? 0 : 1];
                    }
                }

                if (isUserCard)
                {
                    this.transform.localScale += new Vector3(-cardPosX, 0, 0);
                }
                else
                {
                    this.transform.localScale += new Vector3(-cardPosX, 0, 0);
                }
            }

            yield return null;
        }
    }

    public void SetWord(Word word)
    {
        LoadEnd = false;
        // Stops any running flip or load and resets the scale, so a flip cut off midway does not
        // leave the card squashed.
        StopAllCoroutines();
        transform.localScale = new Vector3(1, 1, 1);

		if (photoName != null) {
            photoName.enabled = false;
        }

		for (int i = imgList.Count - 1; i >= 0; i--) 
        {
            DestroyImmediate(imgList[i], true);
        }
		
		imgList.Clear();

		// With no word or no back image there is nothing to load, so LoadEnd is set at once.
		if (word == null || word.GetBackImagePath() == string.Empty)
		{
			if (isUserCard && texture.hasDynamicMaterial)
				NGUITools.Destroy(texture.mainTexture);

			LoadEnd = true;
			return;
		}

		texture.alpha = 0;

		if (photoName != null)
			photoName.text = Util.StringLimit(word.name, 4);

		texture.enabled = true;

		if (cardBg != null) {
			cardBg.enabled = false;
		}

		StartCoroutine(SetCacheData(word));
    }

	private IEnumerator SetCacheData(Word word)
	{		
		// Loads the front image first, then the back. The front replaces the shown texture and
		// destroys the old one when the material is dynamic.
		yield return StartCoroutine(GetCacheImage(word.GetFrontImagePath(), delegate(Texture value) {
			if (value != null)
			{
				if (texture.hasDynamicMaterial)
					NGUITools.Destroy(texture.mainTexture);

				texture.mainTexture = value;
				imgList.Add(value);
				Util.SetImage(texture, 1, false, IsMakePixelPerfect());
			}
		}));
		
		yield return StartCoroutine(GetCacheImage(word.GetBackImagePath(), delegate(Texture value) {
			imgList.Add(value);
            LoadEnd = true;
		}));
	}

    protected virtual bool IsMakePixelPerfect()
    {
        return !isUserCard;
    }

	private IEnumerator GetCacheImage(string path, System.Action<Texture> result)
	{
		if (!Util.ExistFile(path))
		{
			// For a missing file the coroutine ends without calling the callback, so nothing is
			// added to imgList for that file.
			yield break;
		}
		
        using (WWW www = new WWW("file:///" + path))
        {
			yield return www;

            result(www.texture);
        }
	}

    public bool ExistFile()
    {
		return texture.mainTexture != null;
    }
}
