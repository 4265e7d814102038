/*
 * Holds one slot for a user's own photo card. Tapping an empty slot opens the camera through
 * MyWordCardManager, and tapping a filled slot shows the card. In delete mode, a tap on a card
 * with a texture removes the photo at once through ExecuteYes. existFile, set in CheckFiles from
 * the front image path, decides which of these happens.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyWordCardItem : WordCardItem, IInfoExecuter
{
    public GameObject defaultImg;
    public GameObject customImg;

    public GameObject deleteBtn;
    public AniButtonPress cameraBtn;

    private bool isDeleteMode;

	protected override void ShowCard()
	{
		if (isDeleteMode) {
			if (card.ExistFile()) 
				ExecuteYes();

        } else if (existFile) {
			base.ShowCard();

        } else {
			OpenCameraMode();
        } 
	}

	public bool IsExsitPicture() {
		return existFile;
    }

    public void SetExistPicture(bool existFile) {
        this.existFile = existFile;
    }

    private void OpenCameraMode()
    {
        (wordCardManager as MyWordCardManager).OpenCameraMode();
    }

	private void CloseCameraMode() 
	{
		(wordCardManager as MyWordCardManager).CloseCameraMode();
    }  

	protected override void CheckFiles(Word word)
	{
		existFile = (word != null) && Util.ExistFile(word.GetFrontImagePath());
        // User cards load no sound, so sound loading is marked finished at once.
        soundLoadEnd = true;
    }

    public void ResetWord(string imgPath, string imgName)
    {
        word.SetImagePath(imgPath); 
		word.name = imgName;

        isOpenCard = false;

		defaultImg.SetActive(false);
		customImg.SetActive(true);
		
		base.SetWord(word);

        Util.Log(word.ToString());

        word.Save();
    }

    public override void SetWord(Word word)
    {
        // An empty back image path means there is no photo, so the default artwork shows instead
        // of the custom one.
        bool soundMode = (word.GetBackImagePath() == string.Empty);
        defaultImg.SetActive(soundMode);
		customImg.SetActive(!soundMode);
		
		base.SetWord(word);

		IsClickable = true;
    }

    public void SetDeleteMode(bool isDeleteMode)
    {
        this.isDeleteMode = isDeleteMode;

        if (card.ExistFile())
            deleteBtn.SetActive(isDeleteMode);
    }

    public void ExecuteYes()
    {
        // Clearing the path and name before SetWord brings the default artwork back;
        // ResetDeleteMode then leaves delete mode if no photos remain.
        word.SetImagePath(string.Empty);
		word.name = string.Empty;
        word.Remove();
        
        SetWord(word);

        deleteBtn.SetActive(false);
        (wordCardManager as MyWordCardManager).ResetDeleteMode();
    }

    public void ExecuteNo() { }

    void OnPress(bool isPressed)
    {
        cameraBtn.OnPress(isPressed);
    }
}
