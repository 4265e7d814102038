/*
 * Fetches a queue of DownloadInfo items one at a time from a persistent singleton component. A
 * Downloader is started only for the head of the queue, and only when none is registered and no
 * unzip is running; it reports back by setting the item's status. A once-per-second poll picks up
 * Success or Fail, removes the item from the list and the downloader map, and either starts the
 * next item or, on failure, cancels the whole queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class DownloadManager : MonoBehaviour {
    private static DownloadManager inst;
	
	private List<DownloadInfo> downInfos = new List<DownloadInfo>();
	private Dictionary<string, Downloader> downloaderDic = new Dictionary<string, Downloader>();
	
	public static DownloadManager Instance {
		get {
			if(inst == null) {
				GameObject go = GameObject.Find("Instances");
				if(go == null) {
					go = new GameObject("Instances");
				}
				inst = go.AddComponent<DownloadManager>();
				DontDestroyOnLoad(go);
			}
			
			return inst;
		}
	}
	
	public void AddDownloadInfo(DownloadInfo downInfo) {
		downInfos.Add(downInfo);
		downInfo.Init();
		Download();
	}
	
	void Download() {
		StartCoroutine(StartDownload());
	}
	
	IEnumerator StartDownload() {
		// Every enqueue, success and cancel starts this coroutine, so the checks below are what
		// keep a single download active at a time.
		while(ZipProcessor.IsUnzipping) {
			yield return new WaitForSeconds(1);
		}

		if(downloaderDic.Count > 0) {
			yield break;
		}

		if(downInfos.Count == 0) {
			yield break;
		}
			
		if(IsEnoughSDCard() == false) {
			yield break;
		}
		
		DownloadInfo downInfo = downInfos[0];
		Downloader downloader = gameObject.AddComponent<Downloader>();
		downloaderDic.Add(downInfo.ID, downloader);
		downloader.Download(this, downInfo);
	}
	
	bool IsEnoughSDCard() {
		return true;
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(CheckDownload());
	}
	
	IEnumerator CheckDownload() {
		while(true) {
			yield return new WaitForSeconds(1);
			
			if(downInfos.Count > 0) {
				foreach(DownloadInfo di in downInfos) {
					if(di.DownloadStatus == DownloadStatus.Success) {
						DownloadSuccess(di);
						// Breaking after one item is required: DownloadSuccess and DownloadFail
						// remove that item from downInfos, and changing a List during foreach
						// throws on the next step.
						break;
					} else if(di.DownloadStatus == DownloadStatus.Fail){
						DownloadFail(di);
						break;
					}
				}
			}
		}
	}
	void DownloadSuccess(DownloadInfo downInfo) {
		// Reset to None first so the next poll does not handle the same result again.
		downInfo.DownloadStatus = DownloadStatus.None;
		Util.Log("download success");
		if(downInfo.StatusInfo != null) {
			downInfo.StatusInfo.text = "Install...";
		}
        downInfo.Success();
		RemoveDownloaderDic(downInfo, false);
		Download();
	}
	void DownloadFail(DownloadInfo downInfo) {
		downInfo.DownloadStatus = DownloadStatus.None;
		Util.Log("download fail");
        downInfo.Fail();
		RemoveDownloaderDic(downInfo, false);
		// After one failure every remaining queued item is cancelled and reported as failed.
		CancelAllDownload();
	}
	public void CancelAllDownload() {
		while(downInfos.Count > 0) {
			// Each CancelDownload removes downInfos[0], so the list shrinks by one per pass and
			// the loop ends.
			CancelDownload(downInfos[0]);
		}
	}
	void RemoveDownloaderDic(DownloadInfo downInfo, bool isCancel) {
		downInfos.Remove(downInfo);
		if(downloaderDic.ContainsKey(downInfo.ID)) {
            Downloader downer = downloaderDic[downInfo.ID];
            downloaderDic.Remove(downInfo.ID);
            if(isCancel) {
                // On cancel the Downloader stops the HttpInstance coroutines and destroys itself;
                // the normal path only destroys the component.
                downer.CancelDownload();
            } else {
                Destroy(downer);
            }
		}
	}
	public void CancelDownload(DownloadInfo downInfo) {
		RemoveDownloaderDic(downInfo, true);
		downInfo.Fail();
		Download();
	}
    public bool IsDownloading(DownloadInfo downInfo) {
        if(downInfo == null) {
            return false;
        }
        Util.Log(downInfo.ID);
        return downInfos.Contains(downInfo);
    }
    public bool IsDownloading() {
        foreach(KeyValuePair<string, Downloader> kv in downloaderDic) {
            if(kv.Value.IsDownloading()) {
                return true;
            }
        }
        return false;
    }
}
