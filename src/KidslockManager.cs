/*
 * Runs a colour-matching gate. On Start it picks one of three ball types at random, shows the
 * matching question sprite and registers itself with each ball. Balls check a guess with Unlock,
 * and Success notifies the listener passed to SetInfo and then closes.
 */
using UnityEngine;

public class KidslockManager : CommonPopup {
	
	public UISprite lockCount;
	public UISprite question;
	public KidslockBall[] balls;
	
	private KidslockBallType answer;
	private KidsLockListener kidslockListener;
	
	void Start() {
		// The int overload of Random.Range excludes 3, so only 0, 1 and 2 are cast.
		answer = (KidslockBallType)Random.Range(0, 3);
		SetQuestion();
		
		for(int i=0; i<balls.Length; i++) {
			balls[i].SetManager(this);
		}
	}
	
	void SetQuestion() {
		switch(answer) {
			case KidslockBallType.Red: question.spriteName = "q_red"; break;
			case KidslockBallType.Yellow: question.spriteName = "q_yellow"; break;
			case KidslockBallType.Blue: question.spriteName = "q_blue"; break;
		}
	}
	
	public void SetInfo(PopupManager manager, KidsLockListener kidslockListener) {
		SetPopupManager(manager, null);
		this.kidslockListener = kidslockListener;
	}
	
	public void SetCount(int count) {
		// A count of 0 hides the indicator; any other count selects the sprite named "lock_count_"
		// plus that number.
		if(count == 0) {
			lockCount.gameObject.SetActive(false);
			return;
		}
		
		lockCount.gameObject.SetActive(true);
		lockCount.spriteName = "lock_count_" + count;
	}
	
	public bool Unlock(KidslockBallType ballType) {
		return answer == ballType;
	}
	
	public void Success() {
		kidslockListener.SuccessEvent();
		Close();
	}
}
