/*
 * Runs the startup API chain, in which each request's callback starts the next, so the order is
 * fixed: ping, featured, domain (global builds only), version, A/B test, product, package, then
 * image caching. Parsed results go into AppData and InstanceDB, and PrefSetAndGetApi caches them
 * in prefs so a failed request can reuse the last good response. The IApiLoader given to LoadStart
 * gets the progress steps and the final ApiLoadEnd call. Progress adds up to 0.6 on global builds
 * and 0.5 otherwise, because the domain step is skipped.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ApiLoader : MonoBehaviour {

	/// <summary>
	/// Set by LoadStart and used by later callbacks, so LoadStart must run before anything else in
	/// the chain.
	/// </summary>
	IApiLoader apiLoader;
	
	public void LoadStart (IApiLoader apiLoader) {
		this.apiLoader = apiLoader;
		LoadApiPing();
	}
	
	/// <summary>
	/// A real answer is stored under key. "error" or empty falls back to the stored copy. If
	/// neither exists the result is empty and callers stop there, but for the A/B test, which goes on.
	/// </summary>
	string PrefSetAndGetApi (string key, string value) {
		if (value == "error" || value == string.Empty) {
			value = UnityPrefs.GetString(key);
		} else {
			UnityPrefs.SetString(key, value);
		}

		if (value == string.Empty) {
			OpenNetworkErrorPopup();
			return string.Empty;
		}
		return value;
	}
	
	void LoadApiPing () {
		Util.Log("LoadApiPing");
		
		HttpInstance.Instance.GetHttpContent(ApiUtil.GetApiPing(), false, delegate(string value) {
			Util.LogError("LoadApiPing : " + value);
			// The ping text is read as milliseconds and turned into seconds, e.g. "2500" gives a
			// PopupDelay of 2.5; an empty, null or "error" reply gives 0.
			AppData.Instance.PopupDelay = float.Parse(value == string.Empty || value == "error" || value == null ? "0" : value) / 1000f;
			
			LoadApiFeatured();
		});
	}
	
	void LoadApiFeatured () {
				Util.Log("LoadApiFeatured");
		
		HttpInstance.Instance.GetHttpContent(ApiUtil.GetApiFeatured(), false, delegate(string value) {
			Util.LogError("GetApiFeatured : " + value);
			// Featured is true only when the reply parses to exactly 1, e.g. "1" or "1.0"; "2" or
			// a failed reply gives false.
			AppData.Instance.Featured = float.Parse(value == string.Empty || value == "error" || value == null ? "0" : value) == 1f; 
			
			LoadApiDomain();
		});
	}
	
	void LoadApiDomain () {
		
		Util.Log("LoadApiDomain");
		
		// Non-global builds skip the domain lookup and its 0.1 progress step.
		if (ExternalInterface.Instance.IsGlobalVersion()) {
			HttpInstance.Instance.GetHttpContent(ApiUtil.GetApiDomain(), false, delegate(string value) {
				value = PrefSetAndGetApi("api_domain", value);
				if (value == string.Empty) {
					ExternalInterface.Instance.ShowToast("네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.");
					Application.Quit();
					return;
				}
				JSONObject json = new JSONObject(value);
				// The "http" field of the domain JSON gets a trailing slash before it is stored.
				AppAgent.CustomDomain = Util.ToStringJSon(json, "http") + "/";
				apiLoader.AddMaxProgress(0.1f);
				LoadApiVersion();
			});
		} else {
			LoadApiVersion();
		}
	}
	
	void LoadApiVersion () {
		Util.Log("LoadApiVersion");
		HttpInstance.Instance.GetHttpContent(ApiUtil.GetApiVersion(), false, delegate(string value) {
			value = PrefSetAndGetApi("api_version", value);
			if (value == string.Empty) {
				ExternalInterface.Instance.ShowToast("네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.");
				Application.Quit();
				return;
			}
			// SetInfos fills AppData, including the lastVer string compared below.
			AppData.Instance.SetInfos(new JSONObject(value));
			
			apiLoader.AddMaxProgress(0.1f);
			
			// When the server's lastVer is newer, part by part as numbers, the chain stops here.
			// ContinueApp resumes it.
			System.Version lastVer;
			// For example, an app Version of "1.9.2" against a lastVer of "1.10.0" compares 9 < 10
			// and starts the update; a lastVer that fails to parse lets the chain continue.
			if (System.Version.TryParse(AppData.Instance.lastVer, out lastVer) && new System.Version(AppAgent.Version) < lastVer) {
				
				// This loader is handed to NativeManager before the update flow starts, and the
				// A/B test step is skipped on that path.
				NativeManager.Instance.apiLoader = this;
				ExternalInterface.Instance.AppUpdate();
			} else {
				LoadApiABTest();
			}
		});
	}
	
	void LoadApiABTest () {
		
		Util.Log("LoadApiABTest");
		HttpInstance.Instance.GetHttpContent(ApiUtil.GetABTest(), false, delegate(string value) {
			value = PrefSetAndGetApi("api_abtest", value);
			if (value == string.Empty) {
				LoadApiProduct();
				return;
			}
			JSONObject json = new JSONObject(value);
			
			// chargePopup is read later by MainUIManager.MenuOpenEnd, which opens the event popup
			// when it equals "main".
			AppData.Instance.chargePopup = Util.ToStringJSon(json, "chargePopup");
			AppData.Instance.almenixGo = Util.ToStringJSon(json, "almenixGo");
			AppData.Instance.rollingYn = Util.ToStringJSon(json, "rollingYn");
			AppData.Instance.closePopup = Util.ToStringJSon(json, "closePopup");
			
			LoadApiProduct();
		});
	}
	
	/// <summary>
	/// Resumes the chain at the product step and bypasses the A/B test.
	/// </summary>
	public void ContinueApp() {
		LoadApiProduct();
	}
	
	void LoadApiProduct () {
		
		Util.Log("LoadApiProduct");
		HttpInstance.Instance.GetHttpContent(ApiUtil.GetApiProduct(0), false, delegate(string value) {
			value = PrefSetAndGetApi("api_product", value);
			if (value == string.Empty) {
				ExternalInterface.Instance.ShowToast("네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.");
				Application.Quit();
				return;
			}
			
			InstanceDB.Instance.LoadApiProduct(new JSONObject(value));
			
			apiLoader.AddMaxProgress(0.1f);
			
			LoadApiPkg();
		});
	}
	
	void LoadApiPkg () {
		
		Util.Log("LoadApiPkg");
		HttpInstance.Instance.GetHttpContent(ApiUtil.GetApiPkg(0), false, delegate(string value) {
			value = PrefSetAndGetApi("api_pkg", value);
			if (value == string.Empty) {
				ExternalInterface.Instance.ShowToast("네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.");
				Application.Quit();
				return;
			}
			InstanceDB.Instance.LoadApiPkg(new JSONObject(value));
			
			apiLoader.AddMaxProgress(0.1f);
			
			// Images start only after products and packages are loaded, because the image list
			// comes from InstanceDB.
			StartCoroutine(LoadImageResource());
		});
	}
	
	IEnumerator LoadImageResource () {
		Util.Log("LoadImageResource");
		// Image 리소스 읽기
		System.Collections.Generic.List<string> imgList = InstanceDB.Instance.GetImages();
		string filePath = string.Empty;
		
		// The image step's 0.2 is added before any download starts.
		apiLoader.AddMaxProgress(0.2f);
		
		foreach (string imgPath in imgList) {
			// Each file is cached under its last path segment, e.g. ".../img/a.png" becomes
			// CacheFolder + "a.png". Two URLs with the same file name share one cache file, and
			// files already on disk are skipped.
			filePath = AppAgent.CacheFolder + imgPath.Substring(imgPath.LastIndexOf("/") + 1);
			if (File.Exists(filePath) == true) {
				continue;
			}
			
			Util.Log("Img : " + filePath + "," + imgPath);
			
			// Waiting on each download makes them run one at a time, so ApiLoadEnd is called only
			// after all of them finish.
			yield return StartCoroutine(Util.GetWebImage(imgPath, filePath));
		}
		
		apiLoader.ApiLoadEnd();
	}
	
	void OpenNetworkErrorPopup () {
		
	}
}
