/*
 * Base for a character whose collider and TweenPosition are switched on by Appear and off by
 * Disappear. NeutralAnimation loops a randomly chosen eye or mouth animation, supplied by
 * subclasses, with 2-second pauses.
 */
using UnityEngine;
using System.Collections;

public abstract class AniMainCharacter : MonoBehaviour {

	public UISprite eyes;
	public UISprite mouth;

	public void Appear( )
	{
		GetComponent<Collider>().enabled = true;

		StartCoroutine( Jump() );
	}

	public void Disappear( )
	{
		GetComponent<Collider>().enabled = false;

		GetComponent<TweenPosition>().Play( false );

		// This also ends the idle loop started by NeutralAnimation, so NeutralAnimation must be
		// called again after a later Appear.
		StopAllCoroutines();
	}

	private IEnumerator Jump( )
	{
		yield return null;
		GetComponent<TweenPosition>().Play( true );
	}

	public void NeutralAnimation( )
	{
		StartCoroutine( StartLoopAnimation() );
	}

	private IEnumerator StartLoopAnimation( )
	{
		while( true )
		{
			if( Random.Range( 0, 2 ) == 0 )
			{
				yield return StartCoroutine( EyeAnimationPlay() );
			}
			else
			{
				yield return StartCoroutine( MouthAnimationPlay() );
			}
		
			yield return new WaitForSeconds( 2.0f );
		}
	}

	protected abstract IEnumerator EyeAnimationPlay( );
	protected abstract IEnumerator MouthAnimationPlay( );

}
