/*
 * Drifts the object back and forth across a horizontal band, wandering up and down within yRange
 * of its starting height. StartAnimation fixes the band, pulls the start position inside it, then
 * loops forever: one step per frame, a height clamp, and a pause and reversal at each edge.
 */
using UnityEngine;
using System.Collections;

public class AniCloud : BaseAnimation 
{
	public bool rangeLimitType;									//이동 범위 제한 하는 방식 : true(직접 범위를 지정), false(비율로 계산)
	public float moveStep = 2.0f;								//이동 범위
	public float yMoveStep = 0.5f;								//이동 범위
	public float yRange = 20.0f;								//이동 범위
	public float widthDivideValue = 2.0f;						//이동 범위 제한
	public bool startMoveDirectionLeft = true;					//이동 방향

	public float switchDelay = 1.0f;							//방향 전환 대기 시간
	public float aniSpeed = 1.0f;								//전체적인 이동 속도
	
	protected override IEnumerator StartAnimation()
	{
		bool moveLeft = startMoveDirectionLeft;
		// Band half-width is SCREEN_WIDTH / widthDivideValue, or widthDivideValue itself when
		// rangeLimitType is set; for example, a screen width of 1280 and the default 2 put the
		// edges at -640 and 640.
		float width = Constants.SCREEN_WIDTH / widthDivideValue;
		if(rangeLimitType == true)
		{
			width = widthDivideValue;
		}

		// Starting beyond the edge it moves away from would trip the edge check on the first frame
		// and reverse it at once, so x is pulled 10 units inside.
		if(startMoveDirectionLeft == true)
		{
			if(this.transform.localPosition.x > width)
			{
				this.transform.localPosition = new Vector3(width - 10.0f, this.transform.localPosition.y, this.transform.localPosition.z);
			}
		}
		else if(startMoveDirectionLeft == false)
		{
			if(this.transform.localPosition.x < -width)
			{
				this.transform.localPosition = new Vector3(-width + 10.0f, this.transform.localPosition.y, this.transform.localPosition.z);
			}
		}
		
		float orgY = this.transform.localPosition.y;
		int moveCount = 0;
		float yValue = 0.0f;
		while (true)
		{
			if(moveCount == 0)
			{
				// Each vertical speed holds for 11 to 40 frames while the counter runs down;
				// unlike the horizontal step, it is scaled by frame time.
				moveCount = Random.Range(10, 40);
				yValue = Random.Range(-yMoveStep, yMoveStep) * Time.deltaTime / ANIMATION_FRAME / aniSpeed;
			}
			else
			{
				moveCount--;
			}
			
			yield return null;
			if(moveLeft==true)
			{
				this.transform.localPosition -= new Vector3((moveStep / aniSpeed), yValue, 0.0f);
			}
			else
			{
				this.transform.localPosition += new Vector3((moveStep / aniSpeed), yValue, 0.0f);
			}
			if(this.transform.localPosition.y > orgY + yRange)
			{
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, orgY + yRange, this.transform.localPosition.z);
			}
			else if(this.transform.localPosition.y < orgY - yRange)
			{
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, orgY - yRange, this.transform.localPosition.z);
			}
			
			if(this.transform.localPosition.x <= -width || this.transform.localPosition.x >= width)
			{
				moveLeft = !moveLeft;
				yield return new WaitForSeconds(switchDelay);
			}
		}
	}	
}
