/*
 * Copies the bundled "init" resource to a zip in the cache folder, then unzips it into the
 * contents folder through ZipProcessor, which calls back into this component for paths and
 * results. A stored version value gates the work. When that value matches currentVersion and no
 * zip is left over, Start only adds progress and ends init on IntroManager.
 */
using System.IO;
using UnityEngine;

public class Installer : MonoBehaviour, IZipper, IZipperForMono
{
	public const string VERSION = "version";
	public const int VERSION_FIRST = 1;
	public const int VERSION_SUBJECTWORD = 3;
	public const int VERSION_IOS = 4;
	public int currentVersion = VERSION_IOS;
	
	string fullZipPath;
	
	IntroManager im;
	
	void Start ()
	{
		fullZipPath = AppAgent.CacheFolder + "init.zip";
		
		im = GetComponent<IntroManager>();
		
		// UnzipSuccess deletes the zip, so a zip still present means no earlier run reached
		// success, and the install runs again.
		if(PlayerPrefs.GetInt(VERSION, 0) == currentVersion && !File.Exists(fullZipPath))
		{
			if(im != null)
			{
				im.AddMaxProgress(0.4f);
				im.EndInit();
			}
			
			return;
		}

		TextAsset ta = Resources.Load("init") as TextAsset;

		File.Delete(fullZipPath);
		
		File.WriteAllBytes(fullZipPath, ta.bytes);
		
		Util.LogError("file copy end : " + fullZipPath);

		ZipProcessor zp = new ZipProcessor();
		
		zp.Unzip(this, this);
		
		Resources.UnloadUnusedAssets();
		
		PlayerPrefs.SetInt(VERSION, currentVersion);
		PlayerPrefs.Save();
		
		GetComponent<IntroManager>().AddMaxProgress(0.4f);
	}
	
	public string GetZipPath()
	{
		return fullZipPath;
	}
	
	public string GetTargetPath()
	{
		return AppAgent.ContentsFolder;
	}
	
	public void DownloadSuccess()
	{
		
	}
	
	public void UnzipSuccess()
	{
		File.Delete(fullZipPath);
		
		im.EndInit();
		
		Util.Log("success");
	}
	
	public void UnzipFailed()
	{
		im.EndInit();
		
		Util.Log("failed");
	}
	
	public UISlider GetProgress()
	{
		return null;
	}
	
	public UILabel GetStatusInfo()
	{
		return null;
	}
} 
