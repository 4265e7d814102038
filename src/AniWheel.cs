/*
 * Rotates the object by minus velocity degrees about z every frame, endlessly.
 */
using UnityEngine;
using System.Collections;

public class AniWheel : BaseAnimation 
{
	public float velocity = 5.0f;

	protected override IEnumerator StartAnimation( )
	{
		while( true )
		{
			transform.Rotate( new Vector3( 0, 0, -velocity ));
			yield return null;
		}
	}
}
