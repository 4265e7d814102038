/*
 * A settings screen that toggles kids lock, push and background music, each kept as an int in
 * UnityPrefs where 0 means on. Each setter writes the pref, applies the change through
 * PopupManager where there is one, and redraws its pair of on/off sprites. The device id is filled
 * one frame after opening, and Review opens the market page, behind a kids lock when
 * ExternalInterface requires one.
 */
using System.Collections;
using UnityEngine;

public class SettingPopup : CommonPopup, KidsLockListener {
	
	public UISprite kidslockOn;
	public UISprite kidslockOff;
	
	public UISprite pushOn;
	public UISprite pushOff;
	
	public UISprite bgmOn;
	public UISprite bgmOff;
	
	public UILabel deviceId;
	
	public void SetInfos(PopupManager manager) {
		SetPopupManager(manager, deviceId.font.material.mainTexture);
		// The open tween starts before the background texture is set.
		background.GetComponent<TweenScale>().Play(true);
		SetBackgroundForResource("Image/Popup/set_bg");
		SetUIKidslock();
		SetUIPush();
		SetUIBGM();
		StartCoroutine(SetDeviceId());
	}
	
	IEnumerator SetDeviceId() {
		yield return null;
		deviceId.text = ExternalInterface.Instance.GetDeviceId();
	}
	
	void Restore() {
		ExternalInterface.Instance.RestoreBySetting();
	}
	
	public static bool IsUseKidslock() {
		// The default of 1 leaves kids lock off until it is set, while push and BGM default to 0
		// and so start on.
		return UnityPrefs.GetInt("use_kidslock", 1) == 0;
	}
	
	void UseKidslock() {
		SetKidslock(true);
	}
	
	void UnuseKidslock() {
		SetKidslock(false);
	}
	
	private void SetKidslock(bool kidslockOn) {
		UnityPrefs.SetInt("use_kidslock", kidslockOn ? 0 : 1);
		SetUIKidslock();
	}
	
	private void SetUIKidslock() {
		// Exactly one sprite of each pair gets the "_s" name.
		kidslockOn.spriteName = IsUseKidslock() ? "set_on_s" : "set_on_n";
		kidslockOff.spriteName = !IsUseKidslock() ? "set_off_s" : "set_off_n";
	}
	
	public static bool IsUsePush() {
		return UnityPrefs.GetInt("use_push", 0) == 0;
	}
	
	void RegisterPush() {
		SetPush(true);
	}
	
	void UnregisterPush() {
		SetPush(false);
	}
	
	private void SetPush(bool pushOn) {
		UnityPrefs.SetInt("use_push", pushOn ? 0 : 1);
		if(pushOn) {
			manager.RegisterPush();
		} else {
			manager.UnregisterPush();
		}
		SetUIPush();
	}
	
	private void SetUIPush() {
		pushOn.spriteName = IsUsePush() ? "set_on_s" : "set_on_n";
		pushOff.spriteName = !IsUsePush() ? "set_off_s" : "set_off_n";
	}
	
	public static bool IsUseBGM() {
		return UnityPrefs.GetInt("play_bgm", 0) == 0;
	}
	
	void PlayBGM() {
		SetBGM(true);
	}
	
	void StopBGM() {
		SetBGM(false);
	}
	
	private void SetBGM(bool bgmOn) {
		UnityPrefs.SetInt("play_bgm", bgmOn ? 0 : 1);
		if(bgmOn) manager.PlayBGM();
		else manager.StopBGM();
		SetUIBGM();
	}
	
	private void SetUIBGM() {
		bgmOn.spriteName = IsUseBGM() ? "set_on_s" : "set_on_n";
		bgmOff.spriteName = !IsUseBGM() ? "set_off_s" : "set_off_n";
	}
	
	void SendEmail() {
		ExternalInterface.Instance.SendEmail();
	}
	
	void Review() {
		if(ExternalInterface.Instance.ShowKidslock())
			manager.OpenKidslockPopup(this);
		else
			SuccessEvent();
	}
	
	/// <summary>
	/// This is the KidsLockListener callback, called after the kids lock that Review opens.
	/// </summary>
	public void SuccessEvent() {
		ExternalInterface.Instance.GoMarketLink(AppData.Instance.appDetail.GetLinkInfos());
	}
	
	public override void Close() {
		// The scale tween plays in reverse, and ClosePopup waits 0.3 seconds for it before
		// closing.
		background.GetComponent<TweenScale>().Play(false);
		StartCoroutine(ClosePopup());
	}
	
	IEnumerator ClosePopup() {
		yield return new WaitForSeconds(0.3f);
		base.Close();
		// Unloads the background texture loaded by SetBackgroundForResource, after the base close.
		Resources.UnloadAsset(background.mainTexture);
	}
}
