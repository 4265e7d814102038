/*
 * Holds app-wide static settings: the device details passed to Init, the folder paths it derives,
 * and the server domain to use. Init must run before RootFolder, CacheFolder or ContentsFolder are
 * read, since those stay null until then; it also creates the cache and contents folders.
 */
using UnityEngine;

public class AppAgent
{
	private const string OS = "Android";
	
	public static string CONTENTS_FOLDER = ".contents/";
	public static string CACHE_FOLDER = ".cache/";

	public static bool IsIntroStart = false;

	private static bool isDev = false;
	public static bool Unlimited = false;
	public static bool USE_CATEGORY_SUBJECTWORD = true;
	public static bool IsDeviceTest = true;
	
	private static string deviceId;
	private static string market;
	private static string version;
	private static string locale;
	private static string rootFolder;
	private static string cacheFolder;
	private static string contentsFolder;

	public static string _applicationDataPath;

	private static string domain_develop = "http://dev.example:7303/";
	private static string domain_release = "http://release.example:7009/";
	private static string domain_custom = string.Empty;

	public static void Init(string deviceId, string market, string version, string locale)
	{
		AppAgent.deviceId = deviceId;
		AppAgent.market = market;
		AppAgent.version = version;
		AppAgent.locale = locale;
		// Both branches root at Application.persistentDataPath; the editor branch also records it
		// in _applicationDataPath.
		if(Application.isEditor == true)
		{
			rootFolder = GetRootPath() + "/";
		}
		else
		{
			rootFolder = Application.persistentDataPath + "/";
		}
		// The subfolder names are appended after the trailing slash, giving for example the
		// persistent data path followed by /.cache/.
		cacheFolder = rootFolder + CACHE_FOLDER;
		contentsFolder = rootFolder + CONTENTS_FOLDER;

		Util.Log("cache : " + cacheFolder);
		Util.Log("ontents : " + contentsFolder);
		Util.CheckAndCreateFolder(cacheFolder);
		Util.CheckAndCreateFolder(contentsFolder);
	}

	public static string CustomDomain
	{
		set
		{
			domain_custom = value;
		}
	}
	
	/// <summary>
	/// Picks the first case that applies: a custom domain if non-empty, the development domain if
	/// isDev, otherwise the release domain. Since only the empty string counts as unset, setting
	/// CustomDomain to null makes this return null.
	/// </summary>
	public static string Domain
	{
		get
		{
			if(domain_custom != string.Empty)
			{
				return domain_custom;
			}
			else if(isDev == true)
			{
				return domain_develop;
			}
			else
			{
				return domain_release;
			}
		}
	}

	private static string GetRootPath()
	{
		_applicationDataPath = Application.persistentDataPath;
		return _applicationDataPath;
	}
	
	public static string DeviceId
	{
		get { return deviceId;					}
	}
	
	public static string Market
	{
		get { return market;					}
	}

	public static string Version
	{
		get { return version;					}
	}

	public static string Locale
	{
		get { return locale;					}
	}

	public static string RootFolder
	{
		get { return rootFolder;				}
	}

	public static string CacheFolder
	{
		get { return cacheFolder;				}
	}

	public static string ContentsFolder
	{
		get { return contentsFolder;			}
	}

	public static bool IsDevMode
	{
		get
		{
			return isDev;
		}
	}

	public static int ScreenMode { get; set; }
}
