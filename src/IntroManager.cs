/*
 * Runs the intro scene. It scales the UI to the screen, animates a progress bar, loads word infos
 * and starts the API load, then opens the Main scene once both the bar and the install report
 * done. Installer raises the progress target and calls EndInit. ApiLoadEnd goes straight to the
 * scene wait in the editor; elsewhere it calls Restore, and PurchaseRestore then starts the same
 * wait.
 */
using UnityEngine;
using System.Collections;

public class IntroManager : MonoBehaviour, IApiLoader
{	
	bool aniFlag = false;
	bool installEnd;

	public bool install;
	
	public UIRoot root;
	public UIPanel mother;
	public UITexture background;
	public Transform header;
	public Transform tails;
	public UISlider progress;
	
	float maxValue;

	void Awake()
	{
		// Converts the height to a 1280-wide reference frame. For example, a 1080x1920 screen
		// gives 1920*1280/1080 = 2275 after integer division.
		AppData.Instance.ScreenHeight = Screen.height * 1280 / Screen.width;
		
		root.minimumHeight = AppData.Instance.ScreenHeight;
		root.maximumHeight = AppData.Instance.ScreenHeight;
		root.manualHeight = AppData.Instance.ScreenHeight;
		
		// On tall layouts, positions scale from a 720 baseline.
		if(AppData.Instance.ScreenHeight > 800)
		{
			header.localPosition = new Vector3(0, 302 * AppData.Instance.ScreenHeight/720 * 0.95f, 0);
			tails.localPosition = new Vector3(480f, -340 * AppData.Instance.ScreenHeight / 720, 0);
			progress.transform.localPosition = new Vector3(-380f, -300 * AppData.Instance.ScreenHeight / 720 * 0.85f, 0);
		}
		
		AtlasManager.Instance.GetMainAtlas();
	}
	
	void Start ()
	{
		StartCoroutine(Drive());
		AppAgent.IsIntroStart = true;
		
		ExternalInterface ei = ExternalInterface.Instance;
		
		AppAgent.Init(ei.GetDeviceId(), ei.GetMarket(), ei.GetVersion(), ei.GetLocale());
		
		if(AppAgent.IsDeviceTest)
		{
			// On device tests with install set, zeroing the version makes Installer unpack again.
			if(install)
				UnityPrefs.SetInt(Installer.VERSION, 0);
			
			gameObject.AddComponent<Installer>();
		}
		
		Resources.UnloadAsset(Resources.Load("Image/Splash/intro_splash"));
		Resources.UnloadAsset(Resources.Load("Image/Splash/intro_splash_ios"));
		
		InitApp();
	}
	
	public void AddMaxProgress(float value)
	{
		maxValue += value;
	}
	
	IEnumerator Drive()
	{
		while(progress.value < 1f)
		{
			// Each frame the bar grows by a tenth of the target and never sits below it. With a
			// 0.4 target it jumps to 0.4, then climbs 0.04 per frame to 1. With no target yet it
			// stays still until AddMaxProgress or aniFlag.
			progress.value += maxValue / 10;
			
			if(progress.value < maxValue)
				progress.value = maxValue;
			if(aniFlag)
			{
				progress.value = 1f;
			}
			
			yield return null;
		}

		aniFlag = true;
	}
	
	void InitApp()
	{	
		Util.Log("LoadWordInfos");
        InstanceDB.Instance.LoadWordInfos();
        gameObject.AddComponent<ApiLoader>().LoadStart(this);
	}

	public void PurchaseRestore(JSONObject json)
	{
		Util.Log("PurchaseRestore : " + json.ToString());
		
		PurchaseManager.PurchaseRestore(json);

		StartCoroutine(GoToMainScene(0));
	}
	
	IEnumerator GoToMainScene(float delay)
	{
		if(0 < delay)
			yield return new WaitForSeconds(delay);
		
		// Polls every half second until the bar has finished and EndInit has been called.
		while(!aniFlag || !installEnd)
		{
			yield return new WaitForSeconds(0.5f);
		}
		Util.Log("GoToMainScene");
        Application.LoadLevel("Main");
		mother.alpha =0;
        yield return null;
	}
	
	public void ApiLoadEnd()
	{
		if(Application.isEditor)
			StartCoroutine(GoToMainScene(0));
		else
			ExternalInterface.Instance.Restore();
	}

	public void NextScene()
	{
		NextScene(0);
	}
	
	public void NextScene(float delay)
	{
		// Marks the bar finished, so Drive jumps to 1 on its next frame.
		aniFlag = true;
		
		StartCoroutine(GoToMainScene(delay));
	}

	//it used on installer
	public void EndInit()
	{
		installEnd = true;
	}
}
