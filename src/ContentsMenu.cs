/*
 * Drives one floating main-menu button for a contents type. It places itself by whether subject
 * words are on, bobs in a coroutine (except the Consonant button), and on open enables its tweens
 * and swaps to the falling sprite. When EndPosition is called, it shows the balloon sprite and
 * rises until y 800, then Init restores the start state and restarts bobbing.
 */
using UnityEngine;
using System.Collections;

public class ContentsMenu : MonoBehaviour
{
	const float ANIMATION_FRAME_ADJUST = 1f;
	
	public MainUIManager manager;
	
	public string normalImage;
	public string fallImage;
	public string baloonImage;

	private UISprite sprite;
	public ContentsMenuType contentsType;
	
	public bool loopAniFlag = false;
	
	private float minY;
	private float maxY;
	private float minX;
	private float maxX;
	
	private Vector3 orgPosition;
	private Vector3 orgScale;
	
	private TweenPosition tweenPosition;
	private TweenScale tweenScale;
	
	private int idx = 0;
	
	private void Start()
	{
		sprite = GetComponent<UISprite>();
		ChangeSprite(normalImage);
		
		InitPosition();
		
		// Bounds are set only while still zero: ±10 in y, or ±5 with loopAniFlag (integer 10/2),
		// and ±13 in x.
		if (minY == 0f)
		{
			minY = transform.localPosition.y - (10 / (loopAniFlag ? 2 : 1));
			maxY = transform.localPosition.y + (10 / (loopAniFlag ? 2 : 1));
		}
		if (minX == 0f)
		{
			minX = transform.localPosition.x - 13f;
			maxX = transform.localPosition.x + 13f;
		}
		
		orgPosition = transform.localPosition;
		orgScale = transform.localScale;
		
		if (tweenPosition == null)
		{
			tweenPosition = GetComponent<TweenPosition>();
		}
		if (tweenScale == null)
		{
			tweenScale = GetComponent<TweenScale>();
		}
		// The position tween starts from the original spot.
		tweenPosition.from = orgPosition;
	}
	
	void InitPosition()
	{
		if (AppAgent.USE_CATEGORY_SUBJECTWORD)
		{
			if (contentsType == ContentsMenuType.Consonant)
			{
				transform.localPosition = new Vector3(-395f, -42f, 0f);
			}
			else if (contentsType == ContentsMenuType.Consists)
			{
				transform.localPosition = new Vector3(9f, -44f, 0f);
			}
			else if (contentsType == ContentsMenuType.SubjectWord)
			{
				transform.localPosition = new Vector3(403, -52f, 0f);
			}
		}
		else
		{
			if (contentsType == ContentsMenuType.Consonant)
			{
				transform.localPosition = new Vector3(-252f, -58f, 0f);
			}
			else if (contentsType == ContentsMenuType.Consists)
			{
				transform.localPosition = new Vector3(261f, -77f, 0f);
			}
			else if (contentsType == ContentsMenuType.SubjectWord)
			{
				// Without subject words, the SubjectWord button is hidden.
				gameObject.SetActive(false);
			}
		}
	}
	
	private void OnEnable()
	{
		// The Consonant button never bobs.
		if (contentsType == ContentsMenuType.Consonant) return;
		
		StopAllCoroutines();
		StartCoroutine(LoopAnimation());
	}
	
	/// <summary>
	/// Restores sprite, position, scale and tweens so the button can be opened again; only
	/// non-Consonant buttons restart the loop.
	/// </summary>
	private void Init()
	{
		ChangeSprite(normalImage);
		StopAllCoroutines();
		manager.InitContentsMenu(this);
		transform.localPosition = orgPosition;
		transform.localScale = orgScale;
		
		tweenPosition.Reset();
		tweenScale.Reset();
		if (contentsType != ContentsMenuType.Consonant)
		{
			GetComponent<TweenRotation>().enabled = false;
			StartCoroutine(LoopAnimation());			
		}
	}
	
	private IEnumerator LoopAnimation()
	{
		//첫위치 잡기
		transform.localPosition = orgPosition;
		yield return null;
		// Without loopAniFlag the first y move is up; with it, down.
		bool yflag = loopAniFlag == false;
		bool xflag = true;
		
		float moveValue = 0.5f;

		// Per frame, y moves 0.5 (0.25 with loopAniFlag) and x moves 0.25 only with loopAniFlag;
		// direction flips only after a bound is passed, so it overshoots by at most one step.
		Vector3 moveYFactor = new Vector3(0f, moveValue / (loopAniFlag ? 2 : 1), 0f);
		Vector3 moveXFactor = new Vector3(moveValue / 2f, 0f, 0f);
		while(true)
		{
			yield return null;
			if (yflag)
			{
				transform.localPosition += moveYFactor;
			}
			else
			{
				transform.localPosition -= moveYFactor;
			}
			if (loopAniFlag)
			{
				if (xflag)
				{
					transform.localPosition += moveXFactor;
				}
				else
				{
					transform.localPosition -= moveXFactor;
				}
			}
			if (transform.localPosition.y < minY || transform.localPosition.y > maxY)
			{
				yflag = !yflag;
			}
			if (transform.localPosition.x < minX || transform.localPosition.x > maxX)
			{
				xflag = !xflag;
			}
			++idx;
		}
	}
	
	void OpenConsonant()
	{
		manager.OpenConsonant();
		tweenPosition.enabled = true;
		tweenScale.enabled = true;
		ChangeSprite(fallImage);
	}
	
	void ChangeSprite(string spriteName)
	{
		sprite.spriteName = spriteName;
		sprite.MakePixelPerfect();
	}
	
	void OpenConsists()
	{
		manager.OpenConsists();
		tweenPosition.enabled = true;
		tweenScale.enabled = true;
		GetComponent<TweenRotation>().enabled = true;
		ChangeSprite(fallImage);
	}
	
	void OpenSubjectWord()
	{
		manager.OpenSubjectWord();
		// Starts from the current bobbed position instead of the original one.
		tweenPosition.from = transform.localPosition;
		tweenPosition.enabled = true;
		tweenScale.enabled = true;
		GetComponent<TweenRotation>().enabled = true;
		ChangeSprite(fallImage);		
	}
	
	public void EndPosition()
	{
		ChangeSprite(baloonImage);
		StartCoroutine(EndAnimation());
		manager.MenuOpenEnd();
	}
	
	private IEnumerator EndAnimation()
	{
		while(true)
		{
			yield return null;
			// The rise is scaled by frame time over the animation frame; after reaching y 800 it
			// waits one frame and then resets.
			transform.localPosition += new Vector3(0f, 5 * Time.deltaTime / BaseAnimation.ANIMATION_FRAME, 0f);
			if (transform.localPosition.y >= 800)
			{
				break;
			}
		}
		yield return null;
		
		Init();
	}
}
