/*
 * Holds one content package to fetch: its web address, the zip path and extraction folder built
 * from its id, and the slider and label that show its progress. DownloadManager queues it and
 * polls its status, and a Downloader fills the zip. Success then hands the object itself to
 * ZipProcessor as the IZipper that supplies both paths and receives the unzip result. Each outcome
 * is passed to the owner through IZipperForMono, after which the UI is hidden and files are
 * cleaned up.
 */
using UnityEngine;
using System.IO;
using System;

public interface IZipper {
    string GetZipPath ();
    string GetTargetPath ();
    void UnzipSuccess ();
    void UnzipFailed ();
}

/// <summary>
/// Init sets Wait, Downloader sets Success or Fail, DownloadManager resets it to None once it has
/// handled that result, and Success sets Complete.
/// </summary>
public enum DownloadStatus {
	None,
	Wait,
    Ready,
    Downloading,
	Success,
    Fail,
	Complete
}

public interface IZipperForMono {
    void UnzipSuccess ();
    void DownloadSuccess ();
    void UnzipFailed ();
}

public class DownloadInfo : IZipper {
	
    string id;
    string downPath;
    string unzipPath;
    string webPath;
	UISlider progress;
	UILabel statusInfo;

	// Process element
	DownloadStatus status;
    IZipperForMono owner;

    ZipProcessor zip;
	
    /// <summary>
    /// UiContents is stored as the owner, so it receives the download and unzip callbacks, and its
    /// progress bar and status label become this download's UI.
    /// </summary>
    public DownloadInfo(UiContents contents, Single contentsInfo) {
        SetSingleInfo(contentsInfo);
        owner = contents;

        progress = contents.progressBar;
        statusInfo = contents.downloadStatusInfo;
        Init();
    }
    public DownloadInfo(IZipperForMono owner, string webPath, string id, UISlider progress) {
        this.owner = owner;

        this.webPath = webPath;
        this.id = id;
        // With id "42" this gives RootFolder + "42.zip" and ContentsFolder + "42/"; SetSingleInfo
        // builds the same two paths.
        downPath = AppAgent.RootFolder + id + ".zip";
        unzipPath = AppAgent.ContentsFolder + id + "/";
        this.progress = progress;
        Init();
    }
    void SetSingleInfo(Single contentsInfo) {
        id = contentsInfo.FileName.ToString();
        webPath = contentsInfo.FileUrl;
        downPath = AppAgent.RootFolder + id + ".zip";
        unzipPath = AppAgent.ContentsFolder + id + "/";
    }
    /// <summary>
    /// DownloadManager.AddDownloadInfo calls this again, so an object hidden by HideUIInfo shows
    /// its UI again and restarts from Wait.
    /// </summary>
    public void Init() {
        if(progress != null) {
            progress.foreground.GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
        }
        Util.SetActive(progress, true);
        Util.SetActive(statusInfo, true);
		status = DownloadStatus.Wait;
	}
	public string ID {
		get { return id; }
	}
	public string WebPath {
		get { return webPath; }
	}
	public string UnzipPath {
		get { return unzipPath; }
	}
	public string DownPath {
		get { return downPath; }
	}
	public UISlider GetProgress() {
		return progress;
	}
	public UILabel GetStatusInfo() {
		return statusInfo;
	}
	public UISlider Progress {
		get { return progress; }
	}
	public UILabel StatusInfo {
		get { return statusInfo; }
	}
	public DownloadStatus DownloadStatus {
		get { return status; }
		set { status = value; }
	}
	public void Success() {
		owner.DownloadSuccess();
        Unzip();
		status = DownloadStatus.Complete;
	}
    /// <summary>
    /// Used both for a failed download and for a cancel from DownloadManager; the owner hears of
    /// either through UnzipFailed, since IZipperForMono has no separate download-failure callback.
    /// </summary>
    public void Fail() {
        HideUIInfo();
        DeleteFile();
        owner.UnzipFailed();
    }
    void HideUIInfo() {
        Util.SetActive(progress, false);
        if(progress != null) {
            progress.value = 0;
        }
        Util.SetActive(statusInfo, false);
    }

    public IZipper GetUnzipInfo() {
        return null;
    }


    void DeleteFile() {
        FileInfo file = new FileInfo(DownPath);
        if (file.Exists) {
            file.Delete();
        }
    }

    void DeleteFolder() {
        DirectoryInfo folder = new DirectoryInfo(unzipPath);
        if(folder.Exists) {
            folder.Delete(true);
        }
    }

    public void CancelZip()
    {
        if (zip != null)
            zip.UnzipCancel();
    }
	
    void Unzip() {
        // The processor is created once and kept, so CancelZip reaches the same instance that
        // Unzip used.
        if (zip == null)
            zip = new ZipProcessor();

        zip.Unzip(owner, this);
    }
    #region IZipper implementation
    public string GetZipPath() {
        return downPath;
    }

    public string GetTargetPath() {
        return unzipPath;
    }

    public void UnzipSuccess() {
        owner.UnzipSuccess();
        HideUIInfo();
        // On success only the zip is removed; the extracted folder under ContentsFolder is kept.
        DeleteFile();
    }

    public void UnzipFailed() {
        owner.UnzipFailed();
        HideUIInfo();
        DeleteFile();
        DeleteFolder();
    }
    #endregion
}
