/*
 * Runs one content tile on the main menu. SetInfos picks the tile's artwork from the content type
 * and number and looks up its Single record. It also marks free, review and purchase-prompt
 * content, and starts a one-time download of free content that is missing. Execute, the tile's
 * action, uses the record's state to open the purchase popup, start or cancel a download, delete
 * installed content, run an update, or play. A download runs Download, then DownloadSuccess sets
 * unzipping, then UnzipSuccess or UnzipFailed clears both flags. While unzipping, Execute does
 * nothing, and a cancel or a re-enable deletes the partly unpacked folder.
 */
using UnityEngine;
using System.Collections;

public class UiContents : MonoBehaviour, IZipperForMono
{
    private const string BACKGROUND_IMG = "main_bi_xx_bg";
    private const string CHARACTER_IMG_01 = "main_bi_xx_01";
    private const string CHARACTER_IMG_02 = "main_bi_xx_02";

    private const string FT_BACKGROUND_IMG = "story_bi_xx_bg";
    private const string FT_CHARACTER_IMG_01 = "story_bi_xx_01";
    private const string FT_CHARACTER_IMG_02 = "story_bi_xx_02";

    private const int CONTENTS_LIMIT_LINE = 15;

    public UIPanel spriteGroup;
    public UISprite background;
    public UISprite lockCover;
    public AniSpriteChanger character;
    public StatusIcon icon;
    public UISlider progressBar;
    public UILabel downloadStatusInfo;

    private Packages package;

    private Single contentsInfo;

    private ContentsGroupManager contentsManager;

    private bool downloading;
    private bool deleteFlag;
    private bool unzipping;

    private DownloadInfo downInfo;

    private void OnEnable()
    {
        // If the object was disabled mid-unzip, the folder may be only partly unpacked, so it is
        // deleted and the tile goes back to idle.
        if (unzipping)
        {
            Util.DeleteFolder(contentsInfo.GetContentsPath());
            RefreshStatus();
            Util.SetActive(progressBar, false);
            Util.SetActive(downloadStatusInfo, false);
            unzipping = false;
            downloading = false;
        }
    }

    public void SetManager(ContentsGroupManager contentsManager)
    {
        this.contentsManager = contentsManager;
    }

    public void SetInfos(Packages package, UIAtlas atlas, string contentsType, int charNumber, int singleId)
    {
        this.package = package;
        deleteFlag = false;

        if (contentsType == "consists") {
            // Consists tiles use numbers offset by 15, so number 3 becomes 18 and its background
            // is "main_bi_18_bg". The free and prompt checks below also use this offset number.
            charNumber += CONTENTS_LIMIT_LINE;
		}

        background.atlas = atlas;
        character.sprite.atlas = atlas;

		//기존 스프라이트가 있으면 메모리 상승 이슈 발생 => 자동으로 적용되지 않아 추가
		character.sprite.atlas = atlas;
		Resources.UnloadUnusedAssets();
		
        character.spriteList.Clear();

        AniCloud cloud = background.GetComponent<AniCloud>();

        if (contentsType == "subjectword") {
            background.spriteName = GetSprite(FT_BACKGROUND_IMG, charNumber);
            character.spriteList.Add(GetSprite(FT_CHARACTER_IMG_01, charNumber));
            character.spriteList.Add(GetSprite(FT_CHARACTER_IMG_02, charNumber));

            character.aniDelayTime = 1;
            character.scale = 1;

            cloud.aniSpeed = 2;
        }
        else {
            background.spriteName = GetSprite(BACKGROUND_IMG, charNumber);
            character.spriteList.Add(GetSprite(CHARACTER_IMG_01, charNumber));
            character.spriteList.Add(GetSprite(CHARACTER_IMG_02, charNumber));

            character.aniDelayTime = .5f;
            character.scale = 1;

            cloud.aniSpeed = 1;
        }

        contentsInfo = InstanceDB.Instance.GetSingle(singleId);

        if (contentsInfo != null)
        {
            contentsInfo.Owner = this;

            bool isConsonant = contentsType == "consonant";
			bool isSubjectWord = contentsType == "subjectword";

            // Only consonant and subjectword tiles can be free or prompt; for consists tiles,
            // Immortal, ReviewOpen and PurchaeOpen are always false.
            contentsInfo.Immortal = ((isConsonant && charNumber <= Word.WORD_FREE_CONSONANT) ||
                (isSubjectWord && charNumber <= Word.WORD_FREE_SUBJECTWORD));

            contentsInfo.ReviewOpen = (isConsonant && charNumber == 1);
            contentsInfo.PurchaeOpen = ((isConsonant && charNumber == 2) ||
                isSubjectWord && charNumber == 1);

            // The download-once mark is saved before the download starts, so a free tile
            // auto-downloads at most once, even if that download is cancelled or fails.
            if ((isSubjectWord || isConsonant) &&
                contentsInfo.Immortal &&
                !contentsInfo.ExistContents() &&
				!UnityPrefs.AleadyDownload(contentsInfo)) {

				UnityPrefs.SetAleadyDownload(contentsInfo);
				Download();
			}
			else {
                StartCoroutine(Refresh());
			}
        }
    }

    public bool ExistContents()
    {
        return contentsInfo.ExistContents();
    }

    private string GetSprite(string img, int number)
    {
        // Formats the number with at least two digits: 7 gives "07" and 18 gives "18".
        return img.Replace("xx", number.ToString("00"));
    }

    public void RefreshStatus()
    {
        StartCoroutine(Refresh());
    }

    private IEnumerator Refresh()
    {
        // This line can only turn Purchased on: once content is free or bought in a package, the
        // record stays purchased.
        contentsInfo.Purchased = contentsInfo.Purchased || contentsInfo.Immortal || contentsInfo.PackagePurchased;
        icon.SetInfos(contentsInfo, deleteFlag);
        yield return null;
    }

    public void SetDeleteMode(bool deleteFlag)
    {
        this.deleteFlag = deleteFlag;
        RefreshStatus();
    }

    private void Execute()
    {
        if (contentsInfo == null || !contentsManager.IsRunnable() || unzipping)
            return;
        

        if (contentsInfo.Immortal || contentsInfo.Purchased)
        {
            if (contentsInfo.ExistContents())
            {
                if (deleteFlag)
                {
                    Util.DeleteFolder(contentsInfo.GetContentsPath());
                    contentsManager.DeleteContents();
                    RefreshStatus();
                }
                else
                {
                    if (downloading)
                    {
                        CancelDownload();
                    }
                    else
                    {
                        // Installed content with a newer version goes through an update via
                        // UpdateExecuter instead of playing.
                        if (contentsInfo.ExistUpdateVersion())
                        {
                            contentsManager.UpdateContents(new UpdateExecuter(this));
                        }
                        else
                        {
                            contentsManager.PlayContents(contentsInfo);
                        }
                    }
                }
            }
            else
            {
                // Delete mode does nothing for content that is not installed.
                if (deleteFlag)
                    return;

                if (downloading)
                    CancelDownload();
                else
                    Download();
            }
        }
        else
        {
            OpenPurchasePopup();
        }
    }

	public Single GetSingle()
	{
		return contentsInfo;
	}

    public void Download()
    {
        if (ExistContents())
            return;

        downloading = true;
        // The icon stays hidden for the whole download; a cancel or a failed unzip shows it again.
        icon.HideSprite();
        DownloadManager.Instance.AddDownloadInfo(GetDownloadInfo());
    }

    private void CancelDownload()
    {
		downloading = false;
		icon.ShowSprite();
        RefreshStatus();
		Util.SetActive(progressBar, false);
		progressBar.value = 0;
        DownloadManager.Instance.CancelDownload(GetDownloadInfo());
	}

    public void CancelAllDownload()
    {
        // This cancels the zip step first, then deletes any partly unpacked folder and clears both
        // flags, whatever stage the download had reached.
        GetDownloadInfo().CancelZip();

        if (unzipping)
        {
            Util.DeleteFolder(contentsInfo.GetContentsPath());
        }

        downloading = false;
        unzipping = false;


        icon.ShowSprite();

        Util.SetActive(progressBar, false);
        Util.SetActive(downloadStatusInfo, false);
        progressBar.value = 0;
        RefreshStatus();
    }

    public void DownloadSuccess()
    {
        // downloading stays true through the unzip; only UnzipSuccess or UnzipFailed clears both
        // flags.
        unzipping = true;
    }

    public void UnzipSuccess()
    {
        downloading = false;
        unzipping = false;
        UnityPrefs.SetString(contentsInfo.GetPrefVersionKey(), contentsInfo.GetVersionValue());

        StartCoroutine(Refresh());
    }

    public void UnzipFailed()
    {
        downloading = false;
        unzipping = false;
        icon.ShowSprite();
        Util.DeleteFolder(contentsInfo.GetContentsPath());
        RefreshStatus();
    }

    private void OpenPurchasePopup()
    {
        contentsManager.OpenPurchasePopup();
    }

    public void EndContentsPlay()
    {
        if (AppData.Instance.Featured)
            return;

        // The purchase prompt comes before the review prompt, and neither opens in featured mode.
        if (contentsInfo.PurchaeOpen)
            OpenPurchasePopup();
        else if (contentsInfo.ReviewOpen)
            contentsManager.OpenReviewPopup();
    }

    public bool IsUnzipping()
    {
        return unzipping;
    }

    public DownloadInfo GetDownloadInfo()
    {
        return GetSingle().GetDownloadInfo(this);
    }
}
