/*
 * Flies a butterfly back and forth across the screen forever in its StartAnimation coroutine. Each
 * frame it steps a random distance along x and drifts along y by a value that is re-picked every
 * 11 to 40 frames. The y position is clamped to yRange around the starting height. The body also
 * rocks on the z axis. Once it reaches plus or minus width, it reverses direction and turns over
 * several frames.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 蝶アニメーションスクリプト
/// </summary>

public class AniButterfly : BaseAnimation {
	public float maxMoveStep = 2.0f; // X方向移動速度
	public float yMoveStep = 0.5f; // Y方向移動速度
	public float yRange = 20.0f; // Y方向移動数
	public float widthDivideValue = 2.0f; // X初期移動数の除数
	public bool startMoveDirectionLeft = true; // 最初の移動方向は左あるかどうか
	public float maxDegree = 30.0f;// 左右移動の時、z軸でターン角度最大数
	public float zRotation = 0.1f; // 左右移動の時、z軸で回転する数

	protected override IEnumerator StartAnimation() {

		// 左右移動開始
		bool moveLeft = startMoveDirectionLeft;
		// With the default divisor of 2, width is half of Constants.SCREEN_WIDTH, so the flight
		// band spans the whole screen.
		float width = Constants.SCREEN_WIDTH/widthDivideValue;
		// 位置を修正する
		if (startMoveDirectionLeft) {
			// A start position beyond the far edge is pulled 10 units back inside the band.
			if (transform.localPosition.x > width) {
				transform.localPosition = new Vector3(width - 10, transform.localPosition.y, transform.localPosition.z);
			}
		} else {
			if (transform.localPosition.x < -width) {
				transform.localPosition = new Vector3(-width + 10, transform.localPosition.y, transform.localPosition.z);
			}
		}
 
		float orgY = transform.localPosition.y;
		float zTmp = zRotation;

		int moveCount = 0;
		float yValue = 0.0f;
		bool clockwise = moveLeft;
		float moveStep = 0.0f;

		int directionCount = 0;
		while (true) {
			directionCount++;

			if (moveCount == 0) {
				moveCount = Random.Range(10, 40);
				yValue = Random.Range(-yMoveStep, yMoveStep) * Time.deltaTime / ANIMATION_FRAME;
			} else {
				moveCount--;
			}

			yield return null; 

			// x方向均一に移動、ｙ方向のランダム移動
			moveStep = Random.Range(0.0f,maxMoveStep)*Time.deltaTime / ANIMATION_FRAME;
			if (moveLeft) {
				transform.localPosition -= new Vector3(moveStep, yValue, 0);
				// 左移動、z軸に回転する
				if (transform.localEulerAngles .z > maxDegree || transform.localEulerAngles.z < 0) {
					// Unity reports z angles between 0 and 360, so a slight negative tilt reads
					// near 360 and also flips the rocking here. Moving right, the rocking instead
					// stays between 360 minus maxDegree and 360.
					clockwise = !clockwise;
				}
				transform.Rotate(new Vector3(0, 0, clockwise ? -zTmp : zTmp));
			} else {
				transform.localPosition += new Vector3(moveStep, yValue, 0);
				// 右移動、z軸に反対向きに回転する
				if (transform.localEulerAngles.z < (360.0f-maxDegree) || transform.localEulerAngles.z > 360.0f) {
					clockwise = !clockwise;
				}
				transform.Rotate(new Vector3(0, 0, clockwise ? -zTmp : zTmp));
			}

			// Y方向の移動数をコントロールします
			if (transform.localPosition.y > orgY + yRange) {
				transform.localPosition = new Vector3(transform.localPosition.x, orgY + yRange, transform.localPosition.z);
			} else if (transform.localPosition.y < orgY - yRange) {
				transform.localPosition = new Vector3(transform.localPosition.x, orgY - yRange, transform.localPosition.z);
			}

			// At least 11 frames must pass after a turn, so the butterfly can leave the edge
			// before the edge test runs again.
			if (directionCount > 10) {
				// 画面外になったら、移動方向を逆転します
				if (transform.localPosition.x <= -width || transform.localPosition.x >= width) {
					directionCount = 0;
					moveLeft = !moveLeft;
					float tempDegree = maxDegree;
					float tempR = 2.0f;
					// With maxDegree 30, the loop runs for 30, 28, down to 0, which is 16 frames
					// of 2 degrees, or 32 degrees in total.
					while (tempDegree>=0) {
						transform.Rotate(new Vector3(0, 0, moveLeft ? tempR : -tempR));
						yield return null;
						tempDegree -= tempR;
					}
				}
			}

		}
	}

}
