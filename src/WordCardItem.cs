/*
 * Handles one card slot. SetWord stores a word and loads its sound clip from file. ShowCard flips
 * the card through the manager and plays the sound one second after the card is opened.
 * IsClickable blocks clicks until the sound and the card's images have loaded, and ClickDelay
 * unlocks clicks one second after setup and after each flip.
 */
using UnityEngine;
using System.Collections;

public class WordCardItem : MonoBehaviour {
    public WordCard card;
    public WordCardEffect effect;

    AudioClip sound;
    protected WordCardManager wordCardManager;
    bool isClickable = true;

    public bool IsClickable {
        get {
            return isClickable && soundLoadEnd && card.LoadEnd;
        }
        set {
            isClickable = value;
        }
    }

    protected bool isOpenCard;
    protected bool soundLoadEnd;
    protected bool existFile;
    protected Word word;

    public void SetManager(WordCardManager wordCardManager) {
        this.wordCardManager = wordCardManager;
        card.Inactive();
        StartCoroutine(ClickDelay());
    }

    protected virtual void ShowCard() {
        // A slot without a sound file never flips.
        if (!existFile) return;
        if (!IsClickable) return;

        IsClickable = false;
        StartCoroutine(ClickDelay());

        ShowEffect();
        wordCardManager.ReverseCard();
        // This call gets the state from before the toggle below, so false means the card is being
        // opened.
        card.ChangeCard(isOpenCard);

        if (!isOpenCard) {
            StartCoroutine(PlaySound());
        }

        isOpenCard = !isOpenCard;
    }

    public void Refresh() {
        SetWord(word);
    }

    IEnumerator PlaySound() {
        yield return new WaitForSeconds(1f);
        wordCardManager.PlaySound(sound);
    }

    IEnumerator ClickDelay() {
        yield return new WaitForSeconds(1f);
        IsClickable = true;
    }
    
    private void ShowEffect() {
        effect.ShowEffect();
    }

    public virtual void SetWord(Word word) {
        this.word = word;

        // During the intro an empty slot is hidden; otherwise a null word leaves the card empty,
        // with no sound file and no images.
        if (AppAgent.IsIntroStart && word == null) {
            gameObject.SetActive(false);
            return;
        } else {
            gameObject.SetActive(true);
        }

        isOpenCard = false;
        soundLoadEnd = false;
        CheckFiles(word);
        card.SetWord(word);
    }

    protected virtual void CheckFiles(Word word) {
        StartCoroutine(GetCacheSound(word == null ? string.Empty : word.GetSoundPath(), value => {
            if (value != null) {
                sound = value;
            }
            soundLoadEnd = true;
        }));
    }

    IEnumerator GetCacheSound(string path, System.Action<AudioClip> result) {
        // When the file is missing, the callback never runs, so soundLoadEnd stays false and the
        // card stays unclickable.
        existFile = Util.ExistFile(path);
        if (!existFile) yield break;

        using (WWW www = new WWW("file:///" + path)) {
            yield return www;
            result(www.audioClip);
        }
    }
}
