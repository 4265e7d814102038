/*
 * Gives the app a single entry point for platform calls. The first read of Instance picks
 * ExternalUnity in the editor or ExternalAndroid elsewhere, and every method then forwards to that
 * backend. The backend is held in a static field that is set only inside the Instance getter, so
 * the methods need Instance to have been read at least once.
 */
using UnityEngine;

public class ExternalInterface {
    private static ExternalInterface inst;
    private static IExternal exInterface;
	public ExternalInterface() {
	}
	
	public static ExternalInterface Instance {
		get {
			if(inst == null) {
				inst = new ExternalInterface();
                // Only editor versus non-editor is checked, so every non-editor build gets the
                // Android backend.
                if(Application.isEditor) {
                    exInterface = new ExternalUnity();
                    Util.Log("ExternalUnity!!!");
                } else {
                    exInterface = new ExternalAndroid();
                    Util.Log("ExternalAndroid!!!");
                }
			}
			return inst;
		}
	}
	
	public string GetDeviceId() {
		return exInterface.GetDeviceId();
	}
	public string GetMarket() {
		return exInterface.GetMarket();
	}
	public string GetVersion() {
		return exInterface.GetVersion();
	}
	public string GetLocale() {
		return exInterface.GetLocale();
	}
    public bool IsGlobalVersion() {
        // Upper-cases before comparing, so "ko" and "KO" both give false and any other locale,
        // e.g. "en", gives true; the editor backend returns "ko", so the editor behaves as the
        // non-global version.
        return GetLocale().ToUpper() != "KO";
    }
	public void ShowMessage(string message) {
		exInterface.ShowMessage(message);
	}
	public void ShowToast(string message) {
		exInterface.ShowToast(message);
	}
	public void Purchase(string inAppId) {
		// Sends an empty product name, which the Android backend still joins with "%".
		exInterface.Purchase(inAppId, string.Empty);
	}
	public void Purchase(string inAppId, string productName) {
		exInterface.Purchase(inAppId, productName);
	}
	public void RegPush() {
		exInterface.RegPush();
	}
    public void EscapeKeyDown() {
        exInterface.EscapeKeyDown();
    }
    public void Close() {
        exInterface.Close();
    }
    public bool ShowKidslock() {
        return exInterface.ShowKidslock();
    }
    public bool UseKidslock() {
        return exInterface.UseKidslock();
    }
    public void Restore() {
        exInterface.Restore();
    }
    public void RestoreBySetting() {
        exInterface.RestoreBySetting();
    }
    public void Quit() {
        exInterface.Quit();
    }
    public void NoUseICloud(string path) {
        exInterface.NoUseICloud(path);
    }
    public void PlayContents(string contentsPath) {
        exInterface.PlayContents(contentsPath);
    }
    public void OpenApp(string infos) {
        exInterface.OpenApp(infos);
    }
    public void GoMarketLink(string link) {
        exInterface.GoMarketLink(link);
    }
    public void SendEmail() {
        exInterface.SendEmail();
    }
    public void NonSleepPhone(bool indicateIdle) {
        exInterface.NonSleepPhone(indicateIdle);
    }
    public void OpenPororoTV() {
        exInterface.OpenPororoTV();
    }
    public bool UseLog() {
        return exInterface.UseLog();
    }
    public void AppUpdate() {
        // The update info comes from AppData, not from the caller.
        exInterface.AppUpdate(AppData.Instance.GetUpdateInfo());
    }
}

/// <summary>
/// Contract both backends fulfil; ExternalUnity implements all of it and ExternalAndroid overrides
/// part of it.
/// </summary>
public interface IExternal {
    void Unzip(DownloadInfo downInfo);
    void ShowMessage(string message);
    void ShowToast(string message);
    void Purchase(string inAppId, string productName);
    void Restore();
    void RestoreBySetting();
    string GetDeviceId();
    string GetMarket();
    string GetVersion();
    string GetLocale();
	void RegPush();
    void EscapeKeyDown();
    void Close();
    bool ShowKidslock();
    bool UseKidslock();
    void Quit();
    void NoUseICloud(string path);
    void PlayContents(string contentsPath);
    void OpenApp(string infos);
    void GoMarketLink(string link);
    void SendEmail();
    void NonSleepPhone(bool indicateIdle);
    void OpenPororoTV();
    bool UseLog();
    void AppUpdate(string infos);
}
