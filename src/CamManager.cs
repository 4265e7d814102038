/*
 * Runs a camera screen that previews the webcam, captures a frame, asks for a name and saves the
 * frame as a PNG for a word card. SetActive opens the screen and starts the preview; Step1, Step2
 * and Step3 set the buttons and hint sprite for previewing, naming and saving. StopWebCam captures
 * a frame and stops the camera, TakeSnapshot opens the save popup through the WordManager given to
 * SetManager, and ExecuteYes writes the file and hands its path and name to the card item. camPlay
 * records whether the preview is running and gates capture and camera switching.
 */
using UnityEngine;
using System.Collections;

public class CamManager : MonoBehaviour, IInfoExecuter
{
	private WebCamDevice[] devices;
	private WebCamTexture webCam;

	public UITexture cameraView;
	public GameObject viewCover;

	private WordManager wordManager;

	public UISprite save;
	public GameObject saveFocus;
	public UISprite keyboard;
	public GameObject keyboardFocus;
	public UISprite textInfo;

	private Color grayColor = new Color(0.5f, 0.5f, 0.5f);
	private Color normalColor = new Color(1.0f, 1.0f, 1.0f);

	private Texture2D snap;
	public UIInput pictureName;

	private MyWordCardItem cardItem;

	private int cameraIdx = 0;
	/// <summary>
	/// This default folder is used only in the editor; on a device, Start replaces it with
	/// AppAgent.ContentsFolder.
	/// </summary>
	public string savePath = "/Users/sampleuser/Documents/sampleapp/";

	/// <summary>
	/// Blocks ChangeCamera while a camera switch is settling.
	/// </summary>
	private bool clickable = true;
	
	public bool camPlay = false;

	void Start()
	{
		if(WebCamTexture.devices == null)
		{
			return;
		}
		cameraView.mainTexture = ResourceLoader.GetCameraBg();
		viewCover.GetComponent<UITexture>().mainTexture = ResourceLoader.GetCameraFg();
		pictureName.label.font.material.mainTexture = ResourceLoader.GetFontTexture();
		if(Application.isEditor == false)
		{
			savePath = AppAgent.ContentsFolder;
		}

		devices = WebCamTexture.devices;
		webCam = new WebCamTexture();
		
		// In the editor the first device is chosen but not started; on a device, SetCamera starts
		// devices[cameraIdx] at once.
		if(Application.isEditor == true)
		{
			webCam.deviceName = devices[0].name;
		}
		else
		{
			SetCamera();
		}

		foreach(WebCamDevice webCamDevice in devices)
		{
			Util.Log(webCamDevice.name);
		}
		
		cameraView.material.mainTexture = webCam;
	}

	void OnDestroy()
	{
		Resources.UnloadAsset(cameraView.mainTexture);
		Resources.UnloadAsset(viewCover.GetComponent<UITexture>().mainTexture);
		if(webCam != null) webCam.Stop();
	}
	
	public void SetActive(bool isActive, MyWordCardItem cardItem)
	{
		this.cardItem = cardItem;
		gameObject.SetActive(isActive);
		viewCover.SetActive(isActive);
		
		if(isActive == true)
		{
			pictureName.label.text = string.Empty;
		}
		else
		{
			return;
		}
		
		// Drops the previous capture so a new session starts without a snapshot.
		if(snap != null) Destroy(snap);
		snap = null;
		StartCoroutine(CameraOn());
	}
	
	private IEnumerator CameraOn()
	{
		// The camera starts one frame after Step1, and the cover stays up for 3 s before the name
		// field is enabled.
		Step1();
		yield return null;
		webCam.Play();
		yield return new WaitForSeconds(3.0f);
		viewCover.SetActive(false);
		pictureName.enabled = true;
	}
	
	private void Step1()
	{
		camPlay = true;
		save.color = grayColor;
		save.GetComponent<Collider>().enabled = false;
		saveFocus.SetActive(false);
		keyboard.color = grayColor;
		pictureName.GetComponent<Collider>().enabled = false;
		keyboardFocus.SetActive(false);
		SetTextInfo("text_01");
	}
	
	private void Step2()
	{
		save.color = grayColor;
		save.GetComponent<Collider>().enabled = false;
		saveFocus.SetActive(false);
		keyboard.color = normalColor;
		pictureName.GetComponent<Collider>().enabled = true;
		keyboardFocus.SetActive(true);
		pictureName.selected = true;
		SetTextInfo("text_02");
	}
	
	public void Step3()
	{
		// Rejects any name containing a character in 0x3131–0x318E (Hangul Compatibility Jamo): it
		// clears the field, shows a message and returns to the naming step.
		string str = pictureName.value.Trim();
		for(int i = 0; i < str.Length; i++)
		{
			if(IsKorean(str[i]))
			{
				Util.Log(str);
				pictureName.value = string.Empty;
				ExternalInterface.Instance.ShowMessage("인식할 수 없는 문자가 포함되어있습니다. 다시 입력해주세요.");
				Step2();
				return;
			}
		}
		
		save.color = normalColor;
		save.GetComponent<Collider>().enabled = true;
		saveFocus.SetActive(true);
		keyboard.color = normalColor;
		pictureName.GetComponent<Collider>().enabled = true;
		keyboardFocus.SetActive(false);
		SetTextInfo("text_03");
	}

	private void SetTextInfo(string spriteName)
	{
		textInfo.spriteName = spriteName;
		textInfo.MakePixelPerfect();
	}

	public void SetManager(WordManager wordManager)
	{
		this.wordManager = wordManager;
	}

	private void SetCamera()
	{
		webCam.deviceName = devices[cameraIdx].name;
		webCam.Play();
	}

	private void CameraOnOff()
	{
		if(camPlay == false)
		{
			Step1();
			webCam.Play();
			viewCover.SetActive(false);
			pictureName.enabled = true;
		}
		else
		{
			Step2();
			webCam.Stop();
			pictureName.enabled = false;
		}
	}

	public void ChangeCamera()
	{
		if(clickable == false)
		{
			return;
		}

		Util.Log("Touch screen!!");
		StartCoroutine(ChangeCameraMode());
	}

	private IEnumerator ChangeCameraMode()
	{
		if(camPlay == false)
		{
			yield break;
		}
		webCam.Stop();

		yield return null;

		clickable = false;

		// Cycles to the next device, wrapping to 0, and mirrors the preview by negating its x
		// scale; clicks stay blocked for 2 s.
		cameraIdx++;
		if(cameraIdx >= devices.Length)
		{
			cameraIdx = 0;
		}
		Vector3 scale = cameraView.transform.localScale;
		cameraView.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
		SetCamera();

		yield return new WaitForSeconds(2.0f);
		clickable = true;
	}

	public void TakeSnapshot()
	{
		// Only a stopped camera with a captured frame can be saved.
		if(camPlay == true)
		{
			return;
		}
		if(snap == null)
		{
			return;
		}
		
		wordManager.OpenSavePopup(this);
	}

	private void StopWebCam()
	{
		// When the preview is off, this restarts it through CameraOnOff instead of capturing.
		if(camPlay == false) 
		{
			CameraOnOff();
			return;
		}

		// Copies the current frame into a new ARGB32 texture, in place of the last one, before the
		// camera is stopped.
		if(snap != null) Destroy(snap);
		snap = new Texture2D(webCam.width, webCam.height, TextureFormat.ARGB32, false);
		snap.SetPixels(webCam.GetPixels());
		snap.Apply();

		Step2();
		webCam.Stop();
		camPlay = false;
	}

	public void TakeScreenshot()
	{

	}

	private static int captureCounter = 0;
	public static string GetCaptureFileName() 
	{
		// A timestamp to the second plus a static counter, so two captures in the same second
		// still differ, for example with suffixes _0.png and then _1.png.
		string date = System.DateTime.Now.ToString("yyyyMMddHHmmss_");
		int id = captureCounter++;
		return date + id.ToString() + ".png";
	}
	
	private void CloseCameraMode()
	{
		CloseCameraMode(null);
	}

	private void CloseCameraMode(MyWordCardItem cardItem)
	{
		wordManager.CloseCameraMode(cardItem);
		webCam.Stop();
	}
	
	private bool IsKorean(char ch)
	{
		if(0x3131 <= ch && ch <= 0x318e)
		{
			return true;
		}
		return false;
	}

	public void ExecuteYes()
	{
		Util.Log("ExecuteYes");
		string savePath = this.savePath + GetCaptureFileName();
		string pictureName = this.pictureName.value.Trim();
		// An empty name is only logged; the PNG is still written and the card item gets an empty
		// name.
		if(pictureName == string.Empty)
		{
			Util.Log("no name!!");
		}
		else
		{
			Util.Log("name : " + pictureName + ":" + IsKorean(pictureName[0]));
		}
		System.IO.File.WriteAllBytes(savePath, snap.EncodeToPNG());
		// The camera mode is closed before the card item is updated with the saved path and name.
		CloseCameraMode(cardItem);
		cardItem.ResetWord(savePath, pictureName);
	}

	public void ExecuteNo()
	{
		
	}
}
