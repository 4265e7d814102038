/*
 * Squashes and stretches a sprite after making it pixel-perfect and scaling it by adjScale. Each
 * round picks a random axis: one side widens while the other narrows, then both return. The pulse
 * plays repeatCount times, followed by a repeatDelay pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

public class AniPongPong : BaseAnimation 
{
	const bool DIRECTION_HORIZONTAL = true;
	const bool DIRECTION_VERTICAL = false;
	const float ANIMATION_FRAME_ADJUST = 1.0f;

	public float startDelay = 0.0f;

	public float sizeTolerance = 0.2f;
	public float frame = 20.0f;
	public int repeatCount = 2;
	public float repeatDelay = 2.0f;
	public float adjScale = 1f;

	/// <summary>
	/// Keeps the frame division to the first run only, so a restart through BaseAnimation reuses
	/// the already adjusted frame value.
	/// </summary>
	private bool firstFlag = true;

	protected override IEnumerator StartAnimation()
	{
		UISprite sprite = GetComponent<UISprite>();
		sprite.MakePixelPerfect();
		sprite.height = (int)(sprite.height * adjScale);
		sprite.width = (int)(sprite.width * adjScale);

		yield return new WaitForSeconds( startDelay );
		
		if( firstFlag == true )
		{
			frame /= ANIMATION_FRAME_ADJUST;
		}

		// This is the per-frame pixel step, so that half the frames grow a side by half the
		// tolerance. For example, width 100, tolerance 0.2 and 20 frames give 1 px per frame,
		// peaking at 110.
		float xStep = (sprite.width * sizeTolerance) / frame;
		float yStep = (sprite.height * sizeTolerance) / frame;

		float orgX = sprite.width;
		float orgY = sprite.height;

		firstFlag = false;

		while( true )
		{
			int direction = Random.Range( 0, 2 );

			int i = 0;
			while( i < repeatCount )
			{
				// Each pulse restarts from the original size, so int truncation of width and
				// height does not build up across pulses.
				float tmpX = orgX;
				float tmpY = orgY;

				int j = 0;
				while( j < frame )
				{
					yield return null;
					if( direction == 0 )
					{
						if( j < frame / 2.0f )
						{
							tmpX += xStep;
						}
						else
						{
							tmpX -= xStep;
						}
					}
					else
					{
						if( j < frame / 2.0f )
						{
							tmpX -= xStep;
						}
						else
						{
							tmpX += xStep;
						}
					}
					
					sprite.width = (int)tmpX;

					if( direction == 1 )
					{
						if( j < frame / 2.0f )
						{
							tmpY += yStep;
						}
						else
						{
							tmpY -= yStep;
						}
					}
					else
					{
						if( j < frame / 2.0f )
						{
							tmpY -= yStep;
						}
						else
						{
							tmpY += yStep;
						}
					}

					sprite.height = (int)tmpY;
					
					++j;
				}

				++i;
			}

			yield return new WaitForSeconds( repeatDelay );
		}
	}

}
