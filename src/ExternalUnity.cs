/*
 * Editor backend and base class for the Android one. Most members only log, and those that expect
 * a native reply answer at once through NativeManager. That lets dialogs, purchases, content
 * playback and app updates complete without a device. Identity values such as device id, market
 * and locale are fixed.
 */
using UnityEngine;

public class ExternalUnity : IExternal {
    string version = "1.0.5";
    ZipProcessor zipProcessor;
	
    public virtual void Unzip(DownloadInfo downInfo) {
        Util.Log("UnZipFile ::" + downInfo.GetUnzipInfo());
        if(zipProcessor == null)
            zipProcessor = new ZipProcessor();
    }	
    public virtual void ShowMessage(string message) {
        Util.Log(message);
        if(!Application.isEditor) {
            return;
        }
        // In the editor a message containing "%" is taken as a question and answered yes, e.g.
        // "Delete?%1" splits into two parts and calls DialogYes; plain messages are only logged.
        string[] messageParts = message.Split("%".ToCharArray());
        if(messageParts.Length >= 2) {
            NativeManager.Instance.DialogYes();
        }
    }
    public virtual void ShowToast(string message) {
        Util.Log(message);
    }
    public virtual void Purchase(string inAppId, string productName) {
        Util.Log(inAppId + ":" + productName);
        if(SettingPopup.IsUseKidslock()) {
            ShowMessage("구매잠금 상태입니다.\n구매잠금을 OFF로 설정 후 다시 구매해주세요.");
            return;
        }
        // Keeps the part before the first "%", so "item1%Gold" reports "item1" and an id with no
        // "%" is reported whole; the purchase lock check above runs first.
        string[] result = inAppId.Split("%".ToCharArray());
        NativeManager.Instance.PurchaseSuccess(result[0]);
    }
    public virtual string GetDeviceId() {
		return "AFAC178CADC274422B77DD631198AC1DB";
	}
	public virtual string GetMarket() {
		return "G";
	}
	public virtual string GetVersion() {
		return version;
	}
	public virtual string GetLocale() {
		return "ko";
	}
	public virtual void RegPush() {
		Util.Log("RegistyPush");
	}
    public virtual void EscapeKeyDown() {
        Util.Log("EscapeKeyDown");
    }
    public virtual void Close() {
        Util.Log("Close");
    }
    public virtual void PlayContents(string contentsPath) {
        Util.Log("PlayContents : " + contentsPath);
        // Reports the end of playback immediately, with an empty argument.
        NativeManager.Instance.EndContentsPlay(string.Empty);
    }
    public virtual void GoMarketLink(string link) {
        Util.Log("GoMarketLink : " + link);
    }
    public virtual void OpenApp(string infos) {
        Util.Log("OpenApp : " + infos);
    }
    public virtual void SendEmail() {
        Util.Log("SendEmail");
    }
    public virtual bool ShowKidslock() {
        return true;
    }
    public virtual bool UseKidslock() {
        return true;
    }

    public virtual void Restore() {
    }
    public virtual void RestoreBySetting() {
    }
    public virtual void Quit() {
        Application.Quit();
    }
    public virtual void NoUseICloud(string path) {
        Util.Log("NoUseICloud : " + path);
    }
    public virtual void NonSleepPhone(bool indicateIdle) {
        Util.Log("NonSleepPhone : " + indicateIdle);
    }
    public virtual void OpenPororoTV() {
        Util.Log("OpenPororoTV");
    }
    public virtual bool UseLog() {
        return true;
    }
    public virtual void AppUpdate(string infos) {
        Util.Log("AppUpdate : " + infos);
        // Lets the app continue at once instead of updating.
        NativeManager.Instance.ContinueApp();
    }
}
