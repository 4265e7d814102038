/*
 * Runs a car-and-characters button. On the title screen it drives across the screen again and
 * again and cycles through the content menus; on the main screen it drives off once to switch
 * content. Start chooses intro mode when contentManager is unset. Drive moves the object right
 * until x reaches 1280, then either calls ContentsGroupManager.ChangeContents or resets and starts
 * again with the next menu. A click during a download or unzip goes through StopDownload with this
 * object as the IInfoExecuter, and its ExecuteYes cancels everything and starts the drive.
 */
using UnityEngine;
using System.Collections;

public class MoveNextMenu : MonoBehaviour, IInfoExecuter
{
    public ContentsGroupManager contentManager;
    public UISprite character;
    public UISprite car;
    public UISprite char01;
    public UISprite char02;
    public UISprite char03;

    private string contentsType;
    private Vector3 startPosition;
    private bool isIntroMode;

    private void Start()
    {
        // Only intro mode records a start position and drives on its own; on the main screen the
        // car waits for OnClick.
        isIntroMode = contentManager == null;
        if (!isIntroMode) return;

        startPosition = this.transform.localPosition;
        ChangeMenu("consonant");
        StartCoroutine(Drive());
    }

    public void ChangeMenu(string contentsType)
    {
        this.contentsType = contentsType;

        if (contentsType == "consonant")
        {
            SetSprite(character, "main_go_000");
            SetSprite(car, "main_go_body");
            SetSprite(char01, "main_go_01");
            SetSprite(char02, "main_go_02");
            SetSprite(char03, "main_go_03");
        }
        else if (AppAgent.USE_CATEGORY_SUBJECTWORD && contentsType == "consists")
        {
            SetSprite(character, "main_go_0000");
            SetSprite(car, "main_go_body_2");
            SetSprite(char01, "main_go_07");
            SetSprite(char02, "main_go_08");
            SetSprite(char03, "main_go_09");

            // The shrink runs after MakePixelPerfect has reset the sprite to its native size, so
            // it always starts from that size: 200 by 100 becomes 180 by 90.
            character.width = (int)(character.width * 0.9);
            character.height = (int)(character.height * 0.9);
        }
        else if ((AppAgent.USE_CATEGORY_SUBJECTWORD && contentsType == "subjectword") ||
            (!AppAgent.USE_CATEGORY_SUBJECTWORD && contentsType == "consists"))
        {
            SetSprite(character, "main_go_00");
            SetSprite(car, "main_go_body_1");
            SetSprite(char01, "main_go_04");
            SetSprite(char02, "main_go_05");
            SetSprite(char03, "main_go_06");
        }
    }

    private void SetSprite(UISprite sprite, string spriteName)
    {
        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect();
    }

    private void OnClick()
    {
        if (isIntroMode) return;


        // A click during a download or unzip asks to stop instead of driving. The drive starts
        // from ExecuteYes once the user confirms. A click while the car drives restarts that
        // drive, so only one runs.
        if (DownloadManager.Instance.IsDownloading() || contentManager.IsUnzipping())
            contentManager.StopDownload(this);
        else
        {
            StopCoroutine("Drive");
            StartCoroutine("Drive");
        }
    }

    private IEnumerator Drive()
    {
        while (this.transform.localPosition.x < 1280)
        {
            yield return null;
            this.transform.localPosition += new Vector3(10 * Time.deltaTime / BaseAnimation.ANIMATION_FRAME, 0, 0);
        }
        yield return null;
        
        if (!isIntroMode)
        {
            contentManager.ChangeContents();
        }
        else
        {
            this.transform.localPosition = startPosition;

            // With the subject-word category the menus cycle consonant, consists, subjectword;
            // without it they alternate, and any type other than consonant leads back to
            // consonant.
            if (AppAgent.USE_CATEGORY_SUBJECTWORD)
            {
                if (contentsType == "consonant") ChangeMenu("consists");
                else if (contentsType == "consists") ChangeMenu("subjectword");
                else if (contentsType == "subjectword") ChangeMenu("consonant");
            }
            else
            {
                ChangeMenu(contentsType == "consonant" ? "consists" : "consonant");
            }

            StartCoroutine(Drive());
        }
    }

    public void ExecuteYes()
    {
        DownloadManager.Instance.CancelAllDownload();
        contentManager.CancelAllDownload();
        // It is started by name, like in OnClick, so a later click's StopCoroutine("Drive") can
        // stop it.
        StartCoroutine("Drive");
    }

    /// <summary>
    /// Declining leaves the download running and the car where it is.
    /// </summary>
    public void ExecuteNo() { }
}
