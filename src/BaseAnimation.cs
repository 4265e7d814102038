/*
 * Base for looping coroutine animations. It records the local transform one frame after Start; on
 * each later enable it restores that transform and restarts StartAnimation unless stopAnimation is
 * set.
 */
using UnityEngine;
using System.Collections;

public abstract class BaseAnimation : MonoBehaviour 
{
	public const float ANIMATION_FRAME = (1.0f / 60.0f);

	protected abstract IEnumerator StartAnimation( );


	private Vector3 orgPosition;
	private Vector3 orgRotation;
	private Vector3 orgScale;

	/// <summary>
	/// Until Start finishes, OnEnable does nothing, because the saved transform has not been
	/// recorded yet.
	/// </summary>
	private bool initEnd = false;
	public bool stopAnimation = false;

	// Use this for initialization
	private IEnumerator Start ()
	{
		yield return null;

		orgPosition = transform.localPosition;
		orgRotation = transform.localEulerAngles;
		orgScale = transform.localScale;

		if( stopAnimation == false )
			StartCoroutine( StartAnimation() );

		initEnd = true;
	}

	void OnEnable( )
	{
		if( initEnd == false )
			return;

		transform.localPosition = orgPosition;
		transform.localEulerAngles = orgRotation;
		transform.localScale = orgScale;

		StopAllCoroutines();
		if( stopAnimation == false )
			StartCoroutine( StartAnimation() );
	}

	public void RestartAnimation( )
	{
		// Starts another loop without stopping one that is already running.
		StartCoroutine( StartAnimation() );
	}
}
