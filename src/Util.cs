using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Util
{
	#region log
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
	#endregion

	#region file
	public static void CheckAndCreateFolder(string path)
	{
		if(!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	public static bool ExistFolder(string path)
	{
		return Directory.Exists(path);
	}

	public static bool ExistFile(string path)
	{
		return File.Exists(path);
	}

	public static void DeleteFile(string path)
	{
		if(File.Exists(path))
		{
			File.Delete(path);
		}
	}

	public static void DeleteFolder(string path)
	{
		if(Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}
	#endregion

	#region json
	/// <summary>
	/// A missing key (or a missing object) gives 0.
	/// </summary>
	public static int ToIntJSon(JSONObject json, string key)
	{
		return (int)ToLongJSon(json, key);
	}

	public static long ToLongJSon(JSONObject json, string key)
	{
		JSONObject field = GetField(json, key);
		if(field == null)
		{
			return 0;
		}
		if(field.type == JSONObject.Type.NUMBER)
		{
			return field.i;
		}
		long value = 0;
		long.TryParse(ToStringJSon(json, key), out value);
		return value;
	}

	public static double ToDoubleJSon(JSONObject json, string key)
	{
		JSONObject field = GetField(json, key);
		if(field == null)
		{
			return 0;
		}
		if(field.type == JSONObject.Type.NUMBER)
		{
			return field.n;
		}
		double value = 0;
		double.TryParse(ToStringJSon(json, key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
		return value;
	}

	/// <summary>
	/// A missing key, or a JSON null, gives string.Empty; a number or bool gives its text.
	/// </summary>
	public static string ToStringJSon(JSONObject json, string key)
	{
		JSONObject field = GetField(json, key);
		if(field == null || field.type == JSONObject.Type.NULL)
		{
			return string.Empty;
		}
		if(field.type == JSONObject.Type.STRING)
		{
			return field.str;
		}
		return field.ToString();
	}

	static JSONObject GetField(JSONObject json, string key)
	{
		if(json == null || !json.HasField(key))
		{
			return null;
		}
		return json.GetField(key);
	}
	#endregion

	/// <summary>
	/// 3900 gives "3,900원".
	/// </summary>
	public static string GetUIPrice(double price)
	{
		return price.ToString("#,##0") + InfoMessage.PURCHASE_CURRENCY;
	}

	/// <summary>
	/// The non-empty lines of the TextAsset Resources/name.
	/// </summary>
	public static List<string> GetTableInfos(string name)
	{
		List<string> infos = new List<string>();
		TextAsset ta = Resources.Load(name) as TextAsset;
		foreach(string line in ta.text.Split('\n'))
		{
			string info = line.Trim();
			if(info != string.Empty)
			{
				infos.Add(info);
			}
		}
		return infos;
	}

	public static void SetActive(Component component, bool active)
	{
		if(component != null)
		{
			component.gameObject.SetActive(active);
		}
	}

	public static void DestroyGameObjects(GameObject go)
	{
		if(go != null)
		{
			Object.Destroy(go);
		}
	}

	#region image
	/// <summary>
	/// Downloads url into filePath; a failed download writes nothing.
	/// </summary>
	public static IEnumerator GetWebImage(string url, string filePath)
	{
		using(WWW www = new WWW(url))
		{
			yield return www;

			if(www.error == null || www.error == string.Empty)
			{
				File.WriteAllBytes(filePath, www.bytes);
			}
			else
			{
				LogError("GetWebImage : " + url + " : " + www.error);
			}
		}
	}

	public static void GetCacheImage(UITexture texture, string webPath)
	{
		GetCacheImage(texture, webPath, false);
	}

	/// <summary>
	/// Loads the file ApiLoader cached for webPath (CacheFolder + the last path segment). A file not
	/// cached leaves the texture as it was.
	/// </summary>
	public static void GetCacheImage(UITexture texture, string webPath, bool sizeUp)
	{
		string filePath = AppAgent.CacheFolder + webPath.Substring(webPath.LastIndexOf("/") + 1);
		if(!File.Exists(filePath))
		{
			return;
		}

		Texture2D tex = new Texture2D(2, 2);
		tex.name = Path.GetFileName(filePath);
		tex.LoadImage(File.ReadAllBytes(filePath));
		texture.mainTexture = tex;
		SetImage(texture, 1, sizeUp, true);
	}

	/// <summary>
	/// sizeUp doubles the widget after it is made pixel perfect.
	/// </summary>
	public static void SetImage(UITexture texture, float alpha, bool sizeUp, bool makePixelPerfect)
	{
		if(makePixelPerfect)
		{
			texture.MakePixelPerfect();
		}
		if(sizeUp)
		{
			texture.width *= 2;
			texture.height *= 2;
		}
		texture.alpha = alpha;
	}
	#endregion

	/// <summary>
	/// Cuts text to at most limit characters.
	/// </summary>
	public static string StringLimit(string text, int limit)
	{
		if(text == null || text.Length <= limit)
		{
			return text;
		}
		return text.Substring(0, limit);
	}

	public static void OpenUrl(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>
	/// The pinned server certificate for SSL requests (Resources/cert); no request uses SSL.
	/// </summary>
	public static TextAsset cert
	{
		get
		{
			return Resources.Load("cert") as TextAsset;
		}
	}
}
