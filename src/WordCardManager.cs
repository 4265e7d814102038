/*
 * Holds the card slots for one word mode and fills them with the words for a given index. It
 * passes sound and popup requests up to the WordManager. SetManager must run first, because it
 * gives each card this manager and stores the WordManager that the sound methods use.
 */
using UnityEngine;
using System.Collections.Generic;

public class WordCardManager : MonoBehaviour {
    public List<WordCardItem> cardList;
    protected WordManager wordManager;
    protected WordMode wordMode;
    
    public virtual void SetManager(WordManager wordManager, WordMode wordMode) {
        this.wordManager = wordManager;
        this.wordMode = wordMode;

        foreach (WordCardItem card in cardList) {
            card.SetManager(this);
        }
    }

    public virtual void SetWordCard(int wordIdx) {
        Dictionary<int, List<Word>> wordList = InstanceDB.Instance.GetWordDic(wordMode.wordType);

        if (wordList == null) {
            InitCard();
            return;
        }

        // Dictionary keys start at 1, so wordIdx 0 reads key 1.
        int key = wordIdx + 1;

        if (!wordList.ContainsKey(key)) {
            InitCard();
            return;
        }
        
        List<Word> words = wordList[key];

        foreach (Word word in words) {
            // cardNumber is 1-based: a word with cardNumber 3 fills cardList[2]. A slot with no
            // matching word keeps its previous word.
            cardList[(word.cardNumber - 1)].SetWord(word);
        }
    }

    public virtual void SetActive(bool active) {
        gameObject.SetActive(active);
    }

    private void InitCard() {
        foreach (WordCardItem card in cardList) {
            card.SetWord(null);
        }
    }
    
    public void ReverseCard() {
        wordManager.PlaySound(Resources.Load<AudioClip>("Mp3/Word/common/card_reverse"));
    }

    public void PlaySound(AudioClip sound) {
        wordManager.PlaySound(sound);
    }

    public void OpenDeletePopup(MyWordCardItem cardItem) {
        wordManager.OpenDeletePopup(cardItem);
    }
}
