/*
 * Holds the app-wide catalogue in one component that survives scene changes. It keeps word cards
 * grouped by type and character number, plus products, singles, packages and categories parsed
 * from API JSON. LoadApiProduct should run before LoadApiPkg, because packages look up their
 * product to index IAP ids. Within LoadApiPkg, singles load before packages and packages before
 * categories, since each step links to the earlier ones. Model constructors call AddImage to
 * collect image paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InstanceDB : MonoBehaviour
{
	/// <summary>
	/// Bounds for the saved user cards: 2 decks of 4 cards, 8 pref keys in all.
	/// </summary>
	public const int MY_WORD_CARD_MAX_DECK = 2;
	public const int WORD_CARD_MAX_COUNT = 4;

	static InstanceDB inst;
	
	/// <summary>
	/// Nested as wordType, then characterNumber, then the cards in insertion order.
	/// </summary>
	Dictionary<string, Dictionary<int, List<Word>>> wordDic = new Dictionary<string, Dictionary<int, List<Word>>>();

	Dictionary<int, CategoryProducts> categoryProductDic = new Dictionary<int, CategoryProducts>();
	Dictionary<int, Products> productDic = new Dictionary<int, Products>();
	Dictionary<int, Single> singleDic = new Dictionary<int, Single>();
	Dictionary<int, Packages> packagesDic = new Dictionary<int, Packages>();
	/// <summary>
	/// Maps both the store and the discount IAP id of a package's product to that package; the
	/// first package to claim an id keeps it.
	/// </summary>
	Dictionary<string, Packages> packagesDicForIAP = new Dictionary<string, Packages>();
	/// <summary>
	/// Keyed by DisplayOrder rather than Id, so GetCategory expects a display order such as
	/// Word.PACKAGE_FULL.
	/// </summary>
	Dictionary<int, Category> categoryDic = new Dictionary<int, Category>();
	List<string> imgList = new List<string>();
	bool wordInfoLoaded;
	
	public static InstanceDB Instance
	{
		get
		{
			if(inst == null)
			{
				GameObject go =  GameObject.Find("Instances");
				
				if(go == null)
					go = new GameObject("Instances");
				
				// Keeps the holder object, and with it every loaded dictionary, alive across scene
				// loads.
				DontDestroyOnLoad(go);
				
				inst = go.AddComponent<InstanceDB>();
			}
			
			return inst;
		}
	}

	public void LoadWordInfos()
	{
		// The flag is set before parsing, so later calls return at once, even if this call throws
		// partway.
		if(wordInfoLoaded)
			return;
		wordInfoLoaded = true;
		
		List<string> infoList = Util.GetTableInfos("card");

		foreach(string s in infoList)
		{
			//type,charcterNumber,cardNumber
			string[] info = s.Split(",".ToCharArray());
			
			Word w = new Word();
			
			w.wordType = info[0];
			w.characterNumber = int.Parse(info[1]);
			w.cardNumber = int.Parse(info[2]);
			
			AddWordDic(w);
		}

		for(int deckNumber = 1; deckNumber <= MY_WORD_CARD_MAX_DECK; deckNumber++)
		{
			for(int i = 1; i <= WORD_CARD_MAX_COUNT; i++)
			{
				// Builds the key as zero-padded deck then card; for example, deck 1 card 3 gives
				// my_word_card0103. Word.GetPrefKey builds the same key from characterNumber and
				// cardNumber, which is why those fields hold the deck and card.
				string info = UnityPrefs.GetString("my_word_card" + deckNumber.ToString("00") + i.ToString("00"), string.Empty);
				
				Word w = new Word();
				
				w.wordType = "myword";
				w.characterNumber = deckNumber;
				w.cardNumber = i;
				
				// Every slot gets a Word even when unused. An empty image path marks an empty
				// slot, and a saved path whose file no longer exists is treated the same way but
				// keeps no name.
				if(info != string.Empty)
				{
					string[] pair = info.Split(",".ToCharArray());
					
					if(Util.ExistFile(pair[0]))
					{
						w.SetImagePath(pair[0]);
						w.name = pair[1];
					}
					else
					{
						w.SetImagePath(string.Empty);
					}
				}
				else
				{
					w.SetImagePath(string.Empty);
				}
				AddWordDic(w);
			}
		}
	}
	
	void AddWordDic(Word word)
	{
		// Creates the inner map or list on first use of a type or character number, then appends.
		Dictionary<int, List<Word>> byType = new Dictionary<int, List<Word>>();
	
		if(wordDic.ContainsKey(word.wordType))
		{
			byType = wordDic[word.wordType];
		}
		else
		{
			wordDic.Add(word.wordType, byType);
		}

		List<Word> byCharNumber = new List<Word>();
	
		if(byType.ContainsKey(word.characterNumber))
		{
			byCharNumber = byType[word.characterNumber];
		}
		else
		{
			byType.Add(word.characterNumber, byCharNumber);
		}
	
		byCharNumber.Add(word);
	}
	
	public Dictionary<int, List<Word>> GetWordDic(string wordType)
	{
		// Returns the stored inner dictionary itself, so caller edits change the shared data;
		// returns null for a type never loaded.
		if(wordDic.ContainsKey(wordType))
		{
			return wordDic[wordType];
		}
		return null;
	}

	//json utilities
	ArrayList GetList(JSONObject json, string key)
	{
		if(!json.HasField(key))
			return null;
		
		return json.GetField(key).list;
	}
	

	public List<string> GetImages()
	{
		return imgList;
	}
	
	public void AddImage(string webPath)
	{
		// Skips null, empty and repeated paths, so each image appears once.
		if(webPath == null || webPath == string.Empty || imgList.Contains(webPath))
			return;
		
		imgList.Add(webPath);
	}
	
	public void ClearImages()
	{
		imgList.Clear();
	}
	
	public void LoadApiProduct(JSONObject json)
	{
		ArrayList categoryProductsList = GetList(json, "categoryProducts");
		if(categoryProductsList != null)
		{
			foreach(JSONObject obj in categoryProductsList)
			{
				CategoryProducts cp = new CategoryProducts(obj);
				
				// Dictionary.Add throws on a repeated Id, so loading the same JSON twice fails
				// instead of overwriting.
				categoryProductDic.Add(cp.Id, cp);
			}
		}
		
		ArrayList productsList = GetList(json, "products");
		if(productsList != null)
		{
			foreach(JSONObject obj in productsList)
			{
				Products p = new Products(obj);
				
				productDic.Add(p.Id, p);
			}
		}
	}

	public CategoryProducts GetCategoryProducts(int id)
	{
		if(categoryProductDic.ContainsKey(id))
			return categoryProductDic[id];
		
		return null;
	}
	
	public Products GetProducts(int id)
	{
		if(productDic.ContainsKey(id))
			return productDic[id];
		
		return null;
	}

	public Products GetMainProducts(int categoryId)
	{
		Category category = GetCategory(categoryId);
		
		// The main product is the product of the category's first listed package; any missing link
		// returns null.
		if(category == null || category.Packages == null || category.Packages.Count == 0)
			return null;
		
		Packages pkg = GetPackage(category.Packages[0]);
		
		if(pkg == null)
			return null;

		return GetProducts(pkg.Iap);
	}

	public void LoadApiPkg(JSONObject json)
	{
		ArrayList singleList = GetList(json, "single");
		if(singleList != null)
		{
			foreach(JSONObject obj in singleList)
			{
				Single sg = new Single(obj);
				
				singleDic.Add(sg.Id, sg);
			}
		}
		
		ArrayList packagesList = GetList(json, "packages");
		if(packagesList != null)
		{
			foreach(JSONObject obj in packagesList)
			{
				Packages pkg = new Packages(obj);
				
				packagesDic.Add(pkg.Id, pkg);
				// Packages whose product has not been loaded are left out of the IAP map.
				AddPackagesDicForIAP(GetProducts(pkg.Iap), pkg);
				
				// Links each package into its singles so Single.PackagePurchased can see it;
				// unknown single ids are skipped.
				foreach(int singleId in pkg.Singles)
				{
					if(singleDic.ContainsKey(singleId))
						singleDic[singleId].AddPackage(pkg);
				}
			}
		}
		
		ArrayList categoryList = GetList(json, "category");
		if(categoryList != null)
		{
			foreach(JSONObject obj in categoryList)
			{
				Category c = new Category(obj);
				
				categoryDic.Add(c.DisplayOrder, c);
				
				foreach(int packageId in c.Packages)
				{
					Packages pkg = GetPackage(packageId);
					
					if(pkg == null)
						continue;
					
					// SetCategory must come first, because the Purchased getter reads
					// category.DisplayOrder. Purchased then stays true if already set, if the app
					// runs unlimited, or if the package's purchase pref is non-zero.
					pkg.SetCategory(c);
					pkg.Purchased = pkg.Purchased || AppAgent.Unlimited || UnityPrefs.GetInt(pkg.PurchaseKey, 0) != 0;
					
					Util.LogError(packageId + ":" +pkg.Purchased + ":" + c.DisplayOrder + ":" + Word.PACKAGE_FULL);
					
					// Owning any package in the full or full V2 category raises the matching
					// app-wide flag, which Packages.Purchased reads for the other packages.
					if(c.DisplayOrder == Word.PACKAGE_FULL)
					{
						AppData.Instance.FullPackagePurchased = AppData.Instance.FullPackagePurchased || pkg.Purchased;
					}
					else if(c.DisplayOrder == Word.PACKAGE_FULL_V2)
					{
						AppData.Instance.FullPackageV2Purchased = AppData.Instance.FullPackageV2Purchased || pkg.Purchased;
					}
				}
			}
		}
		
		// Owning both the consists and the consonant packages counts as owning the full package.
		// This step expects both categories to exist and each to list a package.
		AppData.Instance.FullPackagePurchased = AppData.Instance.FullPackagePurchased || (GetPackageForCategoryId(Word.PACKAGE_CONSISTS).Purchased && GetPackageForCategoryId(Word.PACKAGE_CONSONANT).Purchased);
	}

	Packages GetPackageForCategoryId(int categoryId)
	{
		Category category = Instance.GetCategory(categoryId);
		return Instance.GetPackage(category.Packages[0]);
	}
	
	public bool IsPurchasedUser()
	{
		foreach(KeyValuePair<int, Packages> pair in packagesDic)
		{
			if(pair.Value.Purchased)
				return true;
		}
		
		return false;
	}
	
	public bool IsOpenThirdDCEvent()
	{
		foreach(KeyValuePair<int, Packages> pair in packagesDic)
		{
			Products p = GetProducts(pair.Value.Iap);
			
			// IndexOf greater than 0 needs the marker after the first character, so an id that
			// starts with it does not match. The first matching package decides the result.
			if(p != null && p.StoreIapId.IndexOf("pororohangeul_wordplay") > 0)
			{
				return !pair.Value.Purchased;
			}
		}
		
		return true;
	}
	
	public bool IsOpenDCEvent()
	{
		int total = 0;
		int purchased = 0;
		
		foreach(KeyValuePair<int, Packages> pair in packagesDic)
		{
			// With the flag off, any purchased package closes the event. With it on, a purchased
			// package in a category whose name starts with "hidden" closes it, and all other
			// packages add their singles to the counts.
			if(AppAgent.USE_CATEGORY_SUBJECTWORD)
			{
				if(pair.Value.GetCategory().Name.StartsWith("hidden"))
				{
					if(pair.Value.Purchased)
						return false;
				}
				else
				{
					if(pair.Value.Purchased)
						purchased += pair.Value.Singles.Count;
					
					total += pair.Value.Singles.Count;
				}
			}
			else
			{
				if(pair.Value.Purchased)
					return false;
			}	
		}
		
		Util.LogError("0 : " + total + ":" + purchased);
		
		if(AppAgent.USE_CATEGORY_SUBJECTWORD)
			return total > purchased * 2;
		return true;
	}
	
	void AddPackagesDicForIAP(Products product, Packages package)
	{
		if(product == null)
		{
			return;
		}
		
		// Empty ids are not indexed.
		if(product.StoreIapId != string.Empty && !packagesDicForIAP.ContainsKey(product.StoreIapId))
		{
			packagesDicForIAP.Add(product.StoreIapId, package);
		}
		if(product.DcIapId != string.Empty && !packagesDicForIAP.ContainsKey(product.DcIapId))
		{
			packagesDicForIAP.Add(product.DcIapId, package);
		}
	}
	
	public Packages GetPackage(int id)
	{
		if(packagesDic.ContainsKey(id))
			return packagesDic[id];
		
		return null;
	}

	public Packages GetPackageForIAP(string iap)
	{
		if(packagesDicForIAP.ContainsKey(iap))
		{
			return packagesDicForIAP[iap];
		}
		
		return null;
	}

	public Single GetSingle(int id)
	{
		if(singleDic.ContainsKey(id))
			return singleDic[id];
		
		return null;
	}
	
	public Category GetCategory(int id)
	{
		if(categoryDic.ContainsKey(id))
			return categoryDic[id];
		
		return null;
	}
}
