/*
 * Blinks by hiding the eye sprite briefly. Opens and closes the mouth by stretching its y scale
 * up, then back down, over a fixed frame count.
 */
using UnityEngine;
using System.Collections;

public class AniMainCrong : AniMainCharacter 
{
	public float mouthAniFrame = 20;
	public int mouthLoopCount = 2;
	public int eyeLoopCount = 2;

	protected override IEnumerator EyeAnimationPlay()
	{
		int i = 0;
		while( i < eyeLoopCount )
		{
			eyes.enabled = false;

			yield return new WaitForSeconds( 0.1f );

			eyes.enabled = true;

			yield return new WaitForSeconds( 0.3f );

			++i;
		}
		yield return null;
	}

	protected override IEnumerator MouthAnimationPlay()
	{
		mouth.transform.localScale = new Vector3( 1, 1, 1 );

		// Half the frames add this step and half subtract it. With 20 frames the step is 0.025, so
		// each cycle peaks at 1.25 (10 × 0.025 added to 1) and returns to 1.
		float posValue = 0.5f / mouthAniFrame;
		int j = 0;
		while( j < mouthLoopCount )
		{
			int i = 0;
			while( i < mouthAniFrame )
			{
				yield return null;

				if( i < mouthAniFrame / 2.0f )
				{
					mouth.transform.localScale += new Vector3( 0, posValue, 0 );
				}
				else
				{
					mouth.transform.localScale += new Vector3( 0, -posValue, 0 );
				}

				++i;
			}
			++j;
		}
		yield return null;
	}
}
