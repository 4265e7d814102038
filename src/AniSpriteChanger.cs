/*
 * Cycles a sprite through spriteList, one name every aniDelayTime seconds, resizing it to pixel
 * size and then multiplying its scale by scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AniSpriteChanger : BaseAnimation
{
	public List<string> spriteList;								//스프라이트 이름 목록
	public UISprite sprite;										//스프라이트 오브젝트
	public float aniDelayTime = 0.5f;							//스프라이트 변경 시간
	public float scale = 1.0f;									//스프라이트 변경시 크기 조절
	
	protected override IEnumerator StartAnimation() 
	{
		int idx = Random.Range(0, spriteList.Count);
		if(sprite == null)
		{
			sprite = GetComponent<UISprite>();
		}
		// A random start index and a start delay of up to 0.6 s keep several instances out of
		// step.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.6f));
		while(true)
		{
			idx++;
			if(idx >= spriteList.Count)
			{
				idx = 0;
			}
			
			yield return new WaitForSeconds(aniDelayTime);
			sprite.spriteName = spriteList[idx];
			sprite.MakePixelPerfect();
			sprite.transform.localScale *= scale;
		}
	}	
}
