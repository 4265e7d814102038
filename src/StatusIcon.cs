/*
 * Draws the status badge on a content tile. It shows a lock for content not owned, a download mark
 * with its position tween for owned content not on the device, and a play mark with its scale
 * tween for installed content. In delete mode it shows a delete mark instead. SetInfos picks the
 * state from the Single info on each call and first turns off both tweens and the delete mark, so
 * one state's animation never carries into the next. The two coroutines fade from one state to the
 * next by stepping the sprite alpha.
 */
using UnityEngine;
using System.Collections;

public class StatusIcon : MonoBehaviour
{
    private const string CONTENTS_STATUS_DOWNLOAD = "main_bi_down";
    private const string CONTENTS_STATUS_LOCK = "main_bi_lock";
    private const string CONTENTS_STATUS_PLAY = "main_bi_play";

    private UISprite sprite;
    public UISprite deleteMark;
    /// <summary>
    /// Each badge state has its own local position, applied whenever that sprite is chosen, because
    /// the sprites differ in size and pivot.
    /// </summary>
    private Vector3 INIT_STATUS_DOWNLOAD = new Vector3(135, -78, 0);
    private Vector3 INIT_STATUS_LOCK = new Vector3(137, -15, 0);
    private Vector3 INIT_STATUS_PLAY = new Vector3(141, -75, 0);

    public float alphaValue = .05f;

    private void Awake()
    {
        sprite = GetComponent<UISprite>();
        sprite.atlas = AtlasManager.Instance.GetMainAtlas();
    }

    public void ShowSprite()
    {
        sprite.enabled = true;
    }

    public void HideSprite()
    {
        sprite.enabled = false;
    }

    public void SetInfos(Single info, bool deleteFlag)
    {
        ShowSprite();

        GetComponent<TweenPosition>().enabled = false;
        GetComponent<TweenScale>().enabled = false;
        deleteMark.enabled = false;

        // A null info falls to the lock branch, as does content that is neither purchased nor
        // free.
        if (info != null && (info.Purchased || info.Immortal))
        {
            sprite.pivot = UIWidget.Pivot.Center;
            this.transform.localEulerAngles = new Vector3(0, 0, 0);

            if (info.ExistContents())
            {
                if (deleteFlag)
                {
                    deleteMark.enabled = true;
                    // In delete mode the play badge is hidden and only the delete mark shows.
                    sprite.enabled = false;
                }
                else
                {
                    sprite.enabled = true;
                    GetComponent<TweenScale>().enabled = true;
                    sprite.spriteName = CONTENTS_STATUS_PLAY;
                    this.transform.localPosition = INIT_STATUS_PLAY;    
                }
            }
            else
            {
                sprite.enabled = true;
                GetComponent<TweenPosition>().enabled = true;
                sprite.spriteName = CONTENTS_STATUS_DOWNLOAD;
                this.transform.localPosition = INIT_STATUS_DOWNLOAD;
            }
        }
        else
        {
            sprite.enabled = true;
            sprite.pivot = UIWidget.Pivot.Top;
            sprite.spriteName = CONTENTS_STATUS_LOCK;
            this.transform.localPosition = INIT_STATUS_LOCK;
        }

        // Resizes the widget to the native size of the chosen sprite.
        sprite.MakePixelPerfect();
    }

    private IEnumerator LockToDownload()
    {
        // With alphaValue 0.05 the fade-out takes 20 frames, and the fade-in, at half the step,
        // takes 40 frames.
        while (sprite.alpha > 0)
        {
            sprite.alpha -= alphaValue;
            yield return null;
        }

        yield return new WaitForSeconds(.5f);

        GetComponent<TweenPosition>().enabled = true;
        sprite.pivot = UIWidget.Pivot.Center;
        sprite.transform.localPosition = INIT_STATUS_DOWNLOAD;
	    sprite.spriteName = CONTENTS_STATUS_DOWNLOAD;
	    sprite.MakePixelPerfect();

        while (sprite.alpha < 1)
        {
            yield return null;
            sprite.alpha += alphaValue / 2.0f;
        }
        yield return null;
    }

    private IEnumerator DownloadToPlay()
    {
        while (sprite.alpha > 0)
        {
            sprite.alpha -= alphaValue;
            yield return null;
        }

        GetComponent<TweenPosition>().enabled = false;
        yield return new WaitForSeconds(.5f);

        GetComponent<TweenScale>().enabled = true;
        sprite.transform.localPosition = INIT_STATUS_PLAY;
        sprite.spriteName = CONTENTS_STATUS_PLAY;
	    sprite.MakePixelPerfect();

        while (sprite.alpha < 1)
        {
            yield return null;
            sprite.alpha += alphaValue / 2.0f;
        }
        yield return null;
    }
}
