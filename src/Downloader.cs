/*
 * Fetches one DownloadInfo's file through HttpInstance and reports the outcome only by setting the
 * item's status, which DownloadManager's poll then acts on. The isDownloading flag is true from
 * the start of a request until success, failure or cancel.
 */
using System.Net;
using System;
using UnityEngine;

public class Downloader : MonoBehaviour {

    public const string DOWNLOAD_FAILED = "FAIL";
    public const string DOWNLOAD_SUCCESS = "SUCCESS";

	// Download process element
    WebClient wc;
	DownloadInfo downInfo;
	
	bool isDownloading = false;
	
	void Awake() {
        wc = new WebClient();
        wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler( (sender, e) => {
            } );
        wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler( (sender, e) => {
                if( !e.Cancelled ) {
				    DownloadSuccess();
                } else {
                    DownloadFail();
                }
            } );
	}

	public void Download(DownloadManager manager, DownloadInfo downInfo) {
        this.downInfo = downInfo;
		DownloadWWW();
	}
	
    void DownloadWWW() {
        isDownloading = true;
        HttpInstance.Instance.Download(downInfo, (value)=>{
            // DOWNLOAD_SUCCESS must match the "SUCCESS" string HttpInstance.DownloadFile reports;
            // any other value, an empty one included, counts as failure.
            if(value == DOWNLOAD_SUCCESS) {
                DownloadSuccess();
            } else {
                DownloadFail();
            }
        });	
    }
    public bool IsDownloading() {
        return isDownloading;
    }
	void Download() {
		Util.Log(downInfo.WebPath);
        downInfo.DownloadStatus = DownloadStatus.Downloading;
        wc.DownloadFileAsync(new Uri(downInfo.WebPath), downInfo.DownPath);
	}
	
	void DownloadSuccess() {
		isDownloading = false;
		downInfo.DownloadStatus = DownloadStatus.Success;
	}
	void DownloadFail() {
		isDownloading = false;
		ExternalInterface.Instance.ShowMessage("네트워크에 연결할 수 없습니다. 네트워크 상태 확인 후 다시 시도해주세요.");
		downInfo.DownloadStatus = DownloadStatus.Fail;
	}
	
	public void CancelDownload() {
		isDownloading = false;
		// StopAllCoroutines stops every coroutine on the shared HttpInstance, other HTTP requests
		// included, not only this download's retries.
		HttpInstance.Instance.StopAllCoroutines();
		Destroy(this);
	}
}
