using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What the start-up APIs answered (version, A/B test, ping, featured) and the purchase state of the
/// full packages.
/// </summary>
public class AppData
{
	private static AppData inst;

	public int ScreenHeight;
	public float PopupDelay;
	public bool Featured;
	public bool FullPackagePurchased;
	public bool FullPackageV2Purchased;

	// A/B test
	public string chargePopup = string.Empty;
	public string almenixGo = string.Empty;
	public string rollingYn = string.Empty;
	public string closePopup = string.Empty;

	// Version API
	public string lastVer = string.Empty;
	public List<AppEvent> eventList = new List<AppEvent>();
	public AppEvent dcevent;
	public AppEvent appEvent;
	public DualPopup dualPopup;
	public List<Banner> bannerList = new List<Banner>();
	public AppDetail appDetail;

	private string updateForce;
	private string updateMessage;
	private string updateUrl;

	public static AppData Instance
	{
		get
		{
			if(inst == null)
			{
				inst = new AppData();
			}
			return inst;
		}
	}

	/// <summary>
	/// Reads the version API's answer. An object that is missing stays null, a list stays empty.
	/// </summary>
	public void SetInfos(JSONObject json)
	{
		lastVer = Util.ToStringJSon(json, "lastVer");

		JSONObject update = json.GetField("update");
		updateForce = Util.ToStringJSon(update, "force");
		updateMessage = Util.ToStringJSon(update, "message");
		updateUrl = Util.ToStringJSon(update, "marketUrl");

		eventList.Clear();
		foreach(JSONObject obj in GetList(json, "eventList"))
		{
			eventList.Add(new AppEvent(obj));
		}

		dcevent = IsObject(json, "dcevent") ? new AppEvent(json.GetField("dcevent")) : null;
		appEvent = IsObject(json, "appEvent") ? new AppEvent(json.GetField("appEvent")) : null;
		dualPopup = IsObject(json, "dualPopup") ? new DualPopup(json.GetField("dualPopup")) : null;

		bannerList.Clear();
		foreach(JSONObject obj in GetList(json, "bannerList"))
		{
			bannerList.Add(new Banner(obj));
		}

		appDetail = IsObject(json, "appDetail") ? new AppDetail(json.GetField("appDetail")) : null;
	}

	/// <summary>
	/// "force%message%marketUrl", force being "Y" or "N".
	/// </summary>
	public string GetUpdateInfo()
	{
		return updateForce + "%" + updateMessage + "%" + updateUrl;
	}

	public static bool IsObject(JSONObject json, string key)
	{
		return json != null && json.HasField(key) && json.GetField(key).type == JSONObject.Type.OBJECT;
	}

	public static ArrayList GetList(JSONObject json, string key)
	{
		if(json == null || !json.HasField(key) || json.GetField(key).list == null)
		{
			return new ArrayList();
		}
		return json.GetField(key).list;
	}
}

/// <summary>
/// An event popup or banner: image (web path, cached at start-up), linkType "APP" (linkTarget is
/// the app's package name), "URL" (an address) or "DC" (a package id).
/// </summary>
public class AppEvent
{
	public string image;
	public string linkType;
	public string linkTarget;
	public AppDetail appDetail;

	public AppEvent(JSONObject json)
	{
		image = Util.ToStringJSon(json, "image");
		linkType = Util.ToStringJSon(json, "linkType");
		linkTarget = Util.ToStringJSon(json, "linkTarget");
		if(AppData.IsObject(json, "appDetail"))
		{
			appDetail = new AppDetail(json.GetField("appDetail"));
		}

		InstanceDB.Instance.AddImage(image);
	}

	public int GetLinkTarget()
	{
		int target = 0;
		int.TryParse(linkTarget, out target);
		return target;
	}

	/// <summary>
	/// The same "packageName%marketUrl" the host's openApp gets from AppDetail.GetLinkInfos.
	/// </summary>
	public string GetAppOpenLink()
	{
		return linkTarget + "%" + AppDetail.MARKET_URL + linkTarget;
	}
}

public class DualEvent : AppEvent
{
	public DualEvent(JSONObject json) : base(json)
	{
	}
}

public class Banner : AppEvent
{
	public Banner(JSONObject json) : base(json)
	{
	}
}

/// <summary>
/// The top half shows topEvent; the bottom half one of bottomEvents.
/// </summary>
public class DualPopup
{
	DualEvent topEvent;
	List<DualEvent> bottomEvents = new List<DualEvent>();

	public DualPopup(JSONObject json)
	{
		topEvent = new DualEvent(json.GetField("topEvent"));
		foreach(JSONObject obj in AppData.GetList(json, "bottomEvents"))
		{
			bottomEvents.Add(new DualEvent(obj));
		}
	}

	public DualEvent GetTopEvent()
	{
		return topEvent;
	}

	public DualEvent GetBottomEvent()
	{
		return bottomEvents[0];
	}

	public DualEvent GetRandomEvent()
	{
		return bottomEvents[Random.Range(0, bottomEvents.Count)];
	}
}

public class AppDetail
{
	public const string MARKET_URL = "market://details?id=";

	public string packageName;
	public string marketUrl;

	public AppDetail(JSONObject json)
	{
		packageName = Util.ToStringJSon(json, "packageName");
		marketUrl = Util.ToStringJSon(json, "marketUrl");
	}

	/// <summary>
	/// "packageName%marketUrl": the host opens the app, or its market page when it is not installed.
	/// </summary>
	public string GetLinkInfos()
	{
		return packageName + "%" + marketUrl;
	}
}
