/*
 * Plays the character's eye and mouth idle motions as coroutines, each resetting its part to a
 * fixed pose first so repeated runs don't accumulate drift.
 */
using UnityEngine;
using System.Collections;

public class AniMainPororo : AniMainCharacter
{
	public float eyeAniFrame = 20.0f;
	public float mouthAniFrame = 20.0f;
	public int eyeLoopCount = 2;
	public int mouthLoopCount = 2;

	private Vector3 orgEye = new Vector3(0.0f, 52.0f, 0.0f);
	private Vector3 orgMouth = new Vector3(12.0f, 26.0f, 0.0f);

	protected override IEnumerator EyeAnimationPlay()
	{
		this.eyes.transform.localPosition = orgEye;
		
		// The eyes slide out for the first half of eyeAniFrame frames and back for the second
		// half, switching sides each loop; with 20 frames each step is 0.5, so they peak 5 units
		// off centre.
		float value = 10.0f / eyeAniFrame;
		bool moveLeft = Random.Range(0,2) == 0;
		for(int j = 0; j < eyeLoopCount; j++)
		{
			for(int i = 0; i < eyeAniFrame; i++)
			{
				yield return null;
				if(i < eyeAniFrame / 2)
				{
					this.eyes.transform.localPosition += new Vector3(moveLeft == true ? -value : value, 0.0f ,0.0f);
				}
				else
				{
					this.eyes.transform.localPosition += new Vector3(moveLeft == true ? value : -value, 0.0f ,0.0f);
				}
			}
			moveLeft = !moveLeft;
		}
		yield return null;
	}
	
	protected override IEnumerator MouthAnimationPlay()
	{
		this.mouth.transform.localPosition = orgMouth;
		this.mouth.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Over the first half the mouth moves down three steps for each step it stretches
		// vertically, then reverses; with 20 frames the y scale peaks at 1.25 and y drops by 0.75.
		float value = 0.5f / mouthAniFrame;
		
		for(int j = 0; j < mouthLoopCount; j++)
		{
			for(int i = 0; i < mouthAniFrame; i++)
			{
				yield return null;
				if(i < mouthAniFrame / 2)
				{
					this.mouth.transform.localPosition += new Vector3(0.0f, -value * 3.0f, 0.0f);
					this.mouth.transform.localScale += new Vector3(0.0f, value, 0.0f);
				}
				else
				{
					this.mouth.transform.localPosition += new Vector3(0.0f, value * 3.0f, 0.0f);
					this.mouth.transform.localScale += new Vector3(0.0f, -value, 0.0f);
				}
			}
		}
		yield return null;
	}
}
