/*
 * Supplies per-mode layout values and word sounds through one shared instance. GetWordMode creates
 * that instance on first use, then rewrites every field from the mode on each call, so references
 * returned earlier also see the latest mode's values. GetSound loads an AudioClip from Resources
 * under a path built from wordType.
 */
using UnityEngine;

public class WordMode {
	private static WordMode inst;

	public int maxWordCount;
	public string prefix;
	public string wordType;
	public float scrollViewWidth = 78;
	public float imageWidth = 78;
	public float imageHeight = 96;
	public float scaleFactor = 270;

	public WordMode() {}

	public static WordMode GetWordMode(int mode) {
		if(inst == null) {
			inst = new WordMode();
		}

		switch(mode) {
		// Any other mode gets the consonant settings.
		default:
			inst.maxWordCount = 14;
			inst.prefix = "c";
			inst.wordType = "consonant";
			inst.scrollViewWidth = 78;
			inst.imageWidth = 78;
			inst.imageHeight = 96;
			inst.scaleFactor = 270;
			break;
		case Word.WORD_MODE_CONSISTS:
			inst.maxWordCount = 10;
			inst.prefix = "d";
			inst.wordType = "consists";
			inst.scrollViewWidth = 93;
			inst.imageWidth = 93;
			inst.imageHeight = 85;
			inst.scaleFactor = 270;
			break;
		case Word.WORD_MODE_MY_WORD:
			inst.maxWordCount = 2;
			inst.prefix = "";
			inst.wordType = "myword";
			inst.scrollViewWidth = 0;
			inst.imageWidth = 0;
			inst.imageHeight = 0;
			inst.scaleFactor = 0;
			break;
		case Word.WORD_MODE_SUBJECTWORD:
			inst.maxWordCount = 10;
			inst.prefix = "t";
			inst.wordType = "subjectword";
			inst.scrollViewWidth = 190;
			inst.imageWidth = 128;
			inst.imageHeight = 90;
			inst.scaleFactor = 550;
			break;
		}
		return inst;
	}

	public AudioClip GetSound(int wordIdx) {
		// The index is padded to two digits, so wordType "consonant" and index 3 give
		// "Mp3/Word/consonant/03".
		return Resources.Load<AudioClip>("Mp3/Word/" + wordType + "/" + wordIdx.ToString("00"));
	}
}
