/*
 * Download popup for a category's word cards. SetInfos registers a DownloadInfo with
 * DownloadManager, passing this popup as the callback and the slider for progress. When unzipping
 * succeeds, it refreshes the word manager and closes; on failure, it only closes. Close unloads
 * the progress bar's atlas texture before the base close.
 */
using UnityEngine;
using System.Collections;

public class WordCardDownloadPopup : CommonPopup, IZipperForMono {
    public UISlider progress;
	public UILabel text;
    private WordManager wordManager;
    
    public void SetInfos(PopupManager manager, Category category, WordManager wordManager){
        StartCoroutine(SetText());
        progress.foreground.GetComponent<UISprite>().atlas.spriteMaterial.mainTexture = ResourceLoader.GetMainAtlas();
        this.wordManager = wordManager;
        SetPopupManager(manager, text.font.material.mainTexture);
        var info = new DownloadInfo(this, category.WordCardWebPath, category.FolderName, progress);
        DownloadManager.Instance.AddDownloadInfo(info);
    }
    
    IEnumerator SetText(){
        yield return null;
        text.alpha = 1;
    }

    public override void Close(){
        Resources.UnloadAsset(progress.foreground.GetComponent<UISprite>().atlas.spriteMaterial.mainTexture);
        base.Close();
    }
    
    /// <summary>
    /// Nothing happens until the unzip result arrives.
    /// </summary>
    public void DownloadSuccess(){}
    
    public void UnzipSuccess(){
        wordManager.Refresh();
        Close();
    }

    public void UnzipFailed(){
        Close();
    }
}
