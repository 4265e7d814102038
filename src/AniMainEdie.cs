/*
 * Wobbles the whole character around z for both its eye and mouth animations, then snaps the
 * rotation back to zero.
 */
using UnityEngine;
using System.Collections;

public class AniMainEdie : AniMainCharacter 
{
	int aniFrame = 28;

	protected override IEnumerator EyeAnimationPlay()
	{
		int i = 0;
		while( i < aniFrame )
		{
			// With 28 frames, z gets +1° on frames 0–6 and 21–27 and −1° on frames 7–20. The tilt
			// reaches +7°, then −7°, and ends at 0.
			if( i < aniFrame / 4 || i >= ( aniFrame / 4 ) * 3 )
				transform.localEulerAngles += new Vector3( 0, 0, 1 );
			else
				transform.localEulerAngles -= new Vector3( 0, 0, 1 );

			yield return null;
			++i;
		}

		transform.localEulerAngles = new Vector3( 0, 0, 0 );

		yield return null;
	}

	protected override IEnumerator MouthAnimationPlay()
	{
		yield return StartCoroutine( EyeAnimationPlay() );
	}
}
