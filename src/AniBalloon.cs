/*
 * Moves a balloon upward forever in its StartAnimation coroutine. Each frame it rises by upStep
 * and drifts sideways by a random amount that is re-picked every 21 to 40 frames. Sideways
 * position is clamped to xLimitTolerance either side of the starting x. On reaching the top, the
 * balloon wraps back below the screen.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 風船アニメーションスクリプト
/// </summary>
public class AniBalloon : BaseAnimation {
	public float upStep = 5.0f;// 上方向移動速度
	
	public float xMoveRange = 1.0f; // X方向移動速度
	public float xLimitTolerance = 10.0f; // X方向最大移動数

	protected override IEnumerator StartAnimation() {
		// The top edge is half the screen height because localPosition is measured from the screen
		// centre.
		float height = Screen.height / 2;
		float orgX = transform.localPosition.x;
		int xMoveCount = 0;
		float xValue = 0.0f;

		while (true) {
			// X方向動きを決めます
			if (xMoveCount == 0) {
				xMoveCount = Random.Range(20, 40);
				// The drift is scaled by frame time over ANIMATION_FRAME, so each frame's sideways
				// step follows the elapsed time.
				xValue = Random.Range(-xMoveRange, xMoveRange) * Time.deltaTime / ANIMATION_FRAME;
			} else {
				xMoveCount--;
			}

			yield return null;

			// 移動
			transform.localPosition += new Vector3(xValue, upStep, 0);
			// X方向移動数を超えたら、移動数の上下限を調整します
			if (transform.localPosition.x > orgX + xLimitTolerance) {
				transform.localPosition = new Vector3(orgX + xLimitTolerance, transform.localPosition.y, transform.localPosition.z);
			} else if (transform.localPosition.x < orgX - xLimitTolerance) {
				transform.localPosition = new Vector3(orgX - xLimitTolerance, transform.localPosition.y, transform.localPosition.z);
			}
			// 画面外になったら、随時に再登場させます
			if (transform.localPosition.y >= height) {
				// The balloon restarts 100 units below the bottom edge and pauses 0.5 seconds
				// before rising again.
				transform.localPosition = new Vector3(transform.localPosition.x, -height - 100, transform.localPosition.z);
				yield return new WaitForSeconds(0.5f);
			}

		}
	}

}
