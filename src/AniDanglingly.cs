/*
 * Swings the object back and forth around its local z axis every frame. It reverses direction when
 * the rotation's z component passes a bound derived from maxDegree.
 */
using UnityEngine;
using System.Collections;

public class AniDanglingly : BaseAnimation 
{
	public float maxDegree = 45.0f;
	public float zRotation = 0.1f;
	public bool toggle = true;
	public bool fixDirectioin = true;

	protected override IEnumerator StartAnimation( )
	{
		float zTmp = zRotation;
		// This bounds the quaternion's z component, not degrees. For example, maxDegree 45 gives
		// (45 / 360) * 2 = 0.25.
		float degreeTolerance = (maxDegree / 360.0f) * 2;

		while( true )
		{
			yield return null;
			if( toggle == true )
				transform.Rotate( new Vector3( 0, 0, zTmp < 0 ? -zTmp : zTmp) );
			else
				transform.Rotate( new Vector3( 0, 0, zTmp > 0 ? -zTmp : zTmp ) );

			if( transform.localRotation.z <= -degreeTolerance || transform.localRotation.z >= degreeTolerance
				|| ( fixDirectioin == true && (( toggle == true && transform.localEulerAngles.z < 0 )
				|| ( toggle == false && transform.localEulerAngles.z > 0 ) )) )
			{
				toggle = !toggle;
			}
		}
	}
}
