/*
 * Android backend for ExternalInterface: each call is forwarded by method name to the Unity
 * player's current activity, which the constructor fetches once. ShowMessage and ShowToast first
 * run the ExternalUnity versions, which only log on a device.
 */
using UnityEngine;

/// <summary>
/// Unzip, ShowKidslock, UseKidslock, NoUseICloud and NonSleepPhone are not overridden, so they keep
/// the ExternalUnity behaviour; ShowKidslock and UseKidslock therefore return true on a device.
/// </summary>
public class ExternalAndroid : ExternalUnity {
    AndroidJavaObject jo;
	public ExternalAndroid() {
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
	}
    public override void ShowMessage(string message) {
        base.ShowMessage(message);
        jo.Call("showMessage", message);
    }
    public override void ShowToast(string message) {
        base.ShowToast(message);
        jo.Call("showToastMessage", message);
    }
	public override void Purchase(string inAppId, string productName) {
        // With purchase lock on, a message is shown through this class's ShowMessage and nothing
        // is sent to Java.
        if(SettingPopup.IsUseKidslock()) {
            ShowMessage("구매잠금 상태입니다.\n구매잠금을 OFF로 설정 후 다시 구매해주세요.");
            return;
        }
		// Joins id and name with "%", e.g. "item1" and "Gold" give "item1%Gold"; with an empty
		// name the result ends in "%".
		inAppId = inAppId + "%" + productName;
		jo.Call("purchase", inAppId);
	}
	public override string GetDeviceId() {
        // Passing string.Empty makes Unity look up a Java method taking one String argument, so
        // the activity methods called this way must have that signature.
        return jo.Call<string>("getDeviceID", string.Empty);
	}
	public override string GetMarket() {
		Util.Log("ExternalAndroid : GetMarket");
		return jo.Call<string>("getMarket", string.Empty);
	}
	public override string GetVersion() {
		return jo.Call<string>("getVersion", string.Empty);
	}
	public override string GetLocale() {
		return jo.Call<string>("getLocale", string.Empty);
	}
	public override void RegPush() {
		jo.Call("registerGCM", string.Empty);
	}
	public override void EscapeKeyDown() {
		jo.Call("escapeKeyDown", string.Empty);
	}
	public override void Close() {
		jo.Call("quit", string.Empty);
	}
    public override void PlayContents(string contentsPath) {
        jo.Call("playContents", contentsPath);
    }
    public override void GoMarketLink(string link) {
		Util.Log("GoMarketLink : " + link);
        jo.Call("goMarketLink", link);
    }
    public override void OpenApp(string infos) {
		Util.Log("OpenApp : " + infos);
        jo.Call("openApp", infos);
    }
    public override void SendEmail() {
        jo.Call("sendEmail", string.Empty);
    }
    public override void Restore() {
        jo.Call("restore", string.Empty);
    }
    /// <summary>
    /// Calls the same Java method as Restore, just as Close and Quit both call "quit".
    /// </summary>
    public override void RestoreBySetting() {
        jo.Call("restore", string.Empty);
    }
    public override void Quit() {
        jo.Call("quit", string.Empty);
    }
    public override void OpenPororoTV() {
        jo.Call("openPororoTV", string.Empty);
    }
    public override bool UseLog() {
        return jo.Call<bool>("useLog", string.Empty);
    }
    public override void AppUpdate(string infos) {
        jo.Call("appUpdate", infos);
    }
}
