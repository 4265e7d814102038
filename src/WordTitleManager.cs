using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The strip of word titles over the cards. The items are children of this object, which scrolls
/// sideways so the current title sits at x 0; the others shrink with their distance from it.
/// </summary>
public class WordTitleManager : MonoBehaviour
{
	public GameObject titleItem;

	private WordManager wordManager;
	private Category category;
	private WordMode wordMode;

	private List<WordTitleItem> items = new List<WordTitleItem>();
	private int curWordIdx;

	public void SetManager(WordManager wordManager, Category category, WordMode wordMode)
	{
		this.wordManager = wordManager;
		this.category = category;
		this.wordMode = wordMode;

		for(int i = 0; i < wordMode.maxWordCount; i++)
		{
			WordTitleItem item = NGUITools.AddChild(gameObject, titleItem).GetComponent<WordTitleItem>();
			item.SetInfo(this, wordMode, i);
			items.Add(item);
		}

		StartCoroutine(SetFirstWord());
	}

	/// <summary>
	/// A frame later, so the card manager, set up after this one, is ready for the first card.
	/// </summary>
	private IEnumerator SetFirstWord()
	{
		yield return null;
		SetWordTitle(0);
		SetWordCard(0);
	}

	/// <summary>
	/// Centres the title idx; a tap on the centred title (WordTitleItem.SetWord) shows its word.
	/// </summary>
	public void SetWordTitle(int idx)
	{
		curWordIdx = idx;

		float curPosition = -idx * wordMode.scrollViewWidth;
		transform.localPosition = new Vector3(curPosition, transform.localPosition.y, transform.localPosition.z);
		foreach(WordTitleItem item in items)
		{
			item.Resize(curPosition);
		}

		wordManager.leftArrow.SetActive(idx > 0);
		wordManager.rightArrow.SetActive(idx < wordMode.maxWordCount - 1);
	}

	/// <summary>
	/// Words past the free ones need the package bought, and then the word cards downloaded. A word
	/// waiting for its cards is still made the current one, as the download popup ends with
	/// WordManager.Refresh, which shows the current word again.
	/// </summary>
	public void SetWordCard(int idx)
	{
		curWordIdx = idx;

		if(idx >= category.FreeContentscount && !InstanceDB.Instance.GetPackage(category.Packages[0]).Purchased)
		{
			wordManager.OpenPurchasePopup(category);
		}
		else if(idx >= category.FreeContentscount && !category.ExistWordCard())
		{
			wordManager.SetWordCard(idx);
			wordManager.OpenWordCardDownloadPopup(category);
		}
		else
		{
			wordManager.SetWordCard(idx);
		}
	}

	public void MoveLeft()
	{
		SetWordTitle(curWordIdx - 1);
	}

	public void MoveRight()
	{
		SetWordTitle(curWordIdx + 1);
	}

	public void PurchaseSuccess()
	{
		SetWordCard(curWordIdx);
	}
}
