/*
 * Cycles a UITexture through named textures every 0.4 seconds while enabled. The cycle restarts on
 * each enable, and the current texture is unloaded on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AniTextureChanger : MonoBehaviour
{
	public List<string> spriteList;

	public UITexture texture;

	void OnEnable( )
	{
		StopAllCoroutines();
		StartCoroutine( StartAnimation() );
	}

	IEnumerator StartAnimation( )
	{
		int idx = 0;

		if( texture == null )
		{
			texture = GetComponent<UITexture>();
		}

		while( true )
		{
			// The index advances before loading, so the first texture shown is index 1, or index 0
			// when the list has one entry.
			++idx;

			if( idx >= spriteList.Count )
				idx = 0;

			yield return new WaitForSeconds( 0.4f );

			texture.mainTexture = ResourceLoader.GetTexture( spriteList[idx] );
			texture.MakePixelPerfect();
			texture.alpha = 1;
		}
	}

	void OnDestroy( )
	{
		Resources.UnloadAsset( texture.mainTexture );
		Resources.UnloadUnusedAssets();
	}
}
