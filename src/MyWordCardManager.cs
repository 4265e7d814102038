/*
 * Manages the pages of user photo cards: arrow paging, opening the camera for the first card
 * without a photo, and a delete mode shared by all cards. SetDeleteMode flips the state rather
 * than setting it, so each call toggles the manager flag, the button sprite and every card
 * together. DeleteMode and ResetDeleteMode first check whether any card still holds a photo.
 */
using UnityEngine;

public class MyWordCardManager : WordCardManager
{
    public GameObject leftArrow;
    public GameObject rightArrow;
    public UISprite deleteButton;
    public UILabel label;

    private int curWordIdx;
    private bool isDeleteMode;

    public override void SetManager(WordManager wordManager, WordMode wordMode)
    {
        base.SetManager(wordManager, wordMode);
        label.font.material.mainTexture = ResourceLoader.GetFontTexture();

        SetWordCard(0);
    }

    public override void SetActive(bool active)
    {
        base.gameObject.SetActive(active);
        
        if (active)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        foreach (WordCardItem card in cardList)
        {
            card.Refresh();
        }
    }

    public void OpenCameraMode()
    {
		MyWordCardItem cameraCard = null;

		// Picks the first card with no photo; if every card has one, null is passed to
		// wordManager.
		foreach (MyWordCardItem card in cardList) 
		{
			if (card.IsExsitPicture())
				continue;

			cameraCard = card;
			break;
        }

		wordManager.OpenCameraMode(cameraCard);
    }

	public void CloseCameraMode()
	{
		wordManager.CloseCameraMode(null);
    }  

    public override void SetWordCard(int wordIdx)
    {
        curWordIdx = wordIdx;
        // Changing page always leaves delete mode, on the cards too, and the button sprite follows it.
        if (isDeleteMode)
            SetDeleteMode();
        else
            SetDeleteSprite();
        base.SetWordCard(wordIdx);
        SetArrow(wordIdx);
    }
    
    public void MoveLeft()
    {
        SetWordCard(curWordIdx - 1);
    }

    public void MoveRight()
    {
        SetWordCard(curWordIdx + 1);
    }

    private void SetArrow(int wordIdx)
    {
        leftArrow.SetActive(wordIdx > 0);
        // With maxWordCount 3, index 0 shows only the right arrow and index 2 only the left.
        // MoveLeft and MoveRight do no clamping; only the hidden arrows bound the index.
        rightArrow.SetActive(wordIdx < wordMode.maxWordCount - 1);
    }

    private void DeleteMode()
    {
        if (!ExistDeleteContents())
        {
            ExternalInterface.Instance.ShowToast("삭제할 콘텐츠가 없습니다.");
            return;
        }

        SetDeleteMode();
    }

    /// <summary>
    /// Runs after a photo is deleted. While any photo remains, delete mode stays on; otherwise a
    /// toast shows and the toggle turns delete mode off.
    /// </summary>
    public void ResetDeleteMode()
    {
        if (ExistDeleteContents())
            return;

        ExternalInterface.Instance.ShowToast("삭제할 콘텐츠가 없습니다.");
        SetDeleteMode();
    }

    private void SetDeleteMode()
    {
        isDeleteMode = !isDeleteMode;
        SetDeleteSprite();

        foreach (MyWordCardItem card in cardList)
        {
            card.SetDeleteMode(isDeleteMode);
        }
    }

    private bool ExistDeleteContents()
    {
        foreach (MyWordCardItem card in cardList)
        {
            if (card.IsExsitPicture())
                return true;
        }

        return false;
    }

    private void SetDeleteSprite()
    {
        deleteButton.spriteName = isDeleteMode ? "btn_b01_off_895,11" : "btn_b02_on_895,11";
    }
}
