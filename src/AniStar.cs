/*
 * Makes a star widget pulse by fading its alpha down to a floor and back up to full, pausing 0.5 s
 * at each turn.
 */
using UnityEngine;
using System.Collections;

public class AniStar : BaseAnimation 
{
	public bool perfectlyHide = false;

	public float aniFrameCount = 50.0f;

	protected override IEnumerator StartAnimation()
	{
		float alpha = 1.0f / aniFrameCount;
		bool isShow = true;
		UIWidget sprite = null;
		// Polls every 0.5 s until a widget is found; with USE_CATEGORY_SUBJECTWORD, a UITexture is
		// preferred and given the star texture, otherwise a UISprite is used.
		while(sprite == null)
		{
			if(AppAgent.USE_CATEGORY_SUBJECTWORD == true)
			{
				sprite = GetComponent<UITexture>();
				if(sprite != null)
				{
					((UITexture)sprite).mainTexture = ResourceLoader.GetMainStar();
					sprite.MakePixelPerfect();
				}
				else
				{
					sprite = GetComponent<UISprite>();
				}
			}
			else
			{
				sprite = GetComponent<UISprite>();
			}
			if(sprite != null) sprite.enabled = true;
			yield return new WaitForSeconds(0.5f);
		}

		// The floor is 0 when perfectlyHide is set, else 0.2.
		float lowAlpha = perfectlyHide == true ? 0.0f : 0.2f;
		while(true)
		{
			yield return null;
			float alphaValue = alpha * Time.deltaTime / ANIMATION_FRAME;
			if(isShow == true)
			{
				sprite.alpha -= alphaValue;
			}
			else
			{
				sprite.alpha += alphaValue;
			}
			
			if(sprite.alpha <= lowAlpha || sprite.alpha >= 1.0f)
			{
				if(isShow == true)
				{
					sprite.alpha = lowAlpha;
				}
				else
				{
					sprite.alpha = 1.0f;
				}
				isShow = !isShow;
				yield return new WaitForSeconds(0.5f);
			}
		}
	}
}
