using UnityEngine;

/// <summary>
/// PlayerPrefs with every change saved at once.
/// </summary>
public class UnityPrefs
{
	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A free lesson downloads by itself only once, so one the user deleted stays deleted.
	/// </summary>
	public static bool AleadyDownload(Single single)
	{
		return GetInt("already_download_" + single.Id, 0) != 0;
	}

	public static void SetAleadyDownload(Single single)
	{
		SetInt("already_download_" + single.Id, 1);
	}
}
