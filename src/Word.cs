/*
 * Describes one word card by type, character number and card number, and builds its image and
 * sound paths under the contents folder, caching each on first use. User cards instead carry an
 * explicit path set by SetImagePath. Save stores them in prefs as "path,name" under a key built
 * from the two numbers.
 */
using UnityEngine;

public class Word
{
	public const string WORD_URL_CONSONANT = "http://cdn.contents.example:8080/webdav/content/admin/201504/consonant_forAll.zip";
	public const string WORD_URL_CONSISTS = "http://cdn.contents.example:8080/webdav/content/admin/201504/consists_forAll.zip";
	public const string WORD_URL_SUBJECTWORD = "http://cdn.contents.example:8080/webdav/content/admin/201509/word_forAll.zip";

	public const string WORD_TYPE_CONSONANT = "consonant";
	public const string WORD_TYPE_CONSISTS = "consists";
	public const string WORD_TYPE_SUBJECTWORD = "subjectword";
	public const string WORD_TYPE_MY_WORD = "myword";

	public const int WORD_FREE_CONSONANT = 2;
	public const int WORD_FREE_CONSISTS = 0;
	public const int WORD_FREE_SUBJECTWORD = 1;

	public const int WORD_MODE_CONSONANT = 1;
	public const int WORD_MODE_CONSISTS = 2;
	public const int WORD_MODE_MY_WORD = 3;
	public const int WORD_MODE_SUBJECTWORD = 4;

	/// <summary>
	/// These match Category display orders; values below PACKAGE_FULL are covered by the full
	/// package in Packages.Purchased.
	/// </summary>
	public const int PACKAGE_CONSONANT = 1;
	public const int PACKAGE_CONSISTS = 2;
	public const int PACKAGE_FULL = 3;
	public const int PACKAGE_SUBJECTWORD = 4;
	public const int PACKAGE_FULL_V2 = 5;
	
	public int characterNumber;
	public int cardNumber;
	public string wordType;
	public string name;
	
	string backImage;
	string frontImage;
	string backImagePath;
	string frontImagePath;
	string soundPath;

	public Word()
	{
	}

	public string GetBackImage()
	{
		if(backImage != null)
			return backImage;
		
		// Any card number other than 1 to 3, including 0, falls back to the card 4 image.
		if(cardNumber == 1)
			backImage = "1b.png";
		else if(cardNumber == 2)
			backImage = "2b.png";
		else if(cardNumber == 3)
			backImage = "3b.png";
		else
			backImage = "4b.png";
		
		return backImage;
	}

	public string GetFrontImage()
	{
		if(frontImage != null)
			return frontImage;
		
		if(cardNumber == 1)
			frontImage = "1.png";
		else if(cardNumber == 2)
			frontImage = "2.png";
		else if(cardNumber == 3)
			frontImage = "3.png";
		else
			frontImage = "4.png";
		
		return frontImage;
	}
	
	public string GetBackImagePath()
	{
		if(backImagePath != null)
			return backImagePath;
		
		// For example, type consonant, character 3, card 2 gives ContentsFolder +
		// consonant/03/2b.png.
		backImagePath = AppAgent.ContentsFolder + wordType + "/" + characterNumber.ToString("00") + "/" + GetBackImage();
		
		return backImagePath;
	}

	public void SetImagePath(string path)
	{
		Util.Log("path : " + path);
		// Sets both paths to the same file. An empty string is kept, since it is not null, so the
		// getters return empty instead of building a default path.
		backImagePath = frontImagePath = path;
	}

	public string GetFrontImagePath()
	{
		if(frontImagePath != null)
			return frontImagePath;
		
		frontImagePath = AppAgent.ContentsFolder + wordType + "/" + characterNumber.ToString("00") + "/" + GetFrontImage();
		
		return frontImagePath;
	}

	public string GetSoundPath()
	{
		if(soundPath != null)
			return soundPath;
		
		// For example, character 3, card 2 gives a path ending in 03/02.mp3.
		soundPath = AppAgent.ContentsFolder + wordType + "/" + characterNumber.ToString("00") + "/" + cardNumber.ToString("00") + ".mp3";
		
		return soundPath;
	}

	string GetPrefKey()
	{
		return "my_word_card" + characterNumber.ToString("00") + cardNumber.ToString("00");
	}
	
	public void Save()
	{
		// Saves only the back path, which SetImagePath keeps equal to the front path;
		// LoadWordInfos splits the value back into path and name.
		UnityPrefs.SetString(GetPrefKey(), backImagePath + "," + name);
	}
	
	public void Remove()
	{
		// The pref holds "path,name" (Save); the file is the part before the comma.
		Util.DeleteFile(UnityPrefs.GetString(GetPrefKey(), string.Empty).Split(',')[0]);
		// With the value empty, LoadWordInfos treats the slot as unused on the next load.
		UnityPrefs.SetString(GetPrefKey(), string.Empty);
	}
	
	public override string ToString()
	{
		return string.Format("[Word : {0}, {1}, {2}, {3}, {4}, {5}]", characterNumber, cardNumber, wordType, name, backImagePath, frontImagePath);
	}
}
