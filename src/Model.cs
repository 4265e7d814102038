/*
 * Data classes built from API JSON through Util field readers: price records, and a content
 * hierarchy in which a Category lists package ids and a Package lists single ids. InstanceDB
 * stores these objects and wires the links, setting each package's category and adding packages to
 * their singles. Package and Category constructors register their image paths with InstanceDB. A
 * package's purchase state combines its own flag with the app-wide full-package flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BaseProducts
{
	int id;
	string currency;
	long createDate;
	long modifyDate;

	string dcIapId;
	double dcPrice;
	double offPrice;
	double price;
	int rate;
	string storeIapId;
	
	public BaseProducts(JSONObject json)
	{
		id = Util.ToIntJSon(json, "id");
		currency = Util.ToStringJSon(json, "currency");
		createDate = Util.ToLongJSon(json, "createDate");
		modifyDate = Util.ToLongJSon(json, "modifyDate");
		dcIapId = Util.ToStringJSon(json, "dcIapId");
		dcPrice = Util.ToDoubleJSon(json, "dcPrice");
		offPrice = Util.ToDoubleJSon(json, "offPrice");
		price = Util.ToDoubleJSon(json, "price");
		rate = Util.ToIntJSon(json, "rate");
		storeIapId = Util.ToStringJSon(json, "storeIapId");
	}
	
	public int Id
	{
		get
		{
			return id;
		}
	}

	public string Currency
	{
		get
		{
			return currency;
		}
	}
	
	public long CreateDate
	{
		get
		{
			return createDate;
		}
	}
	
	public long ModifyDate
	{
		get
		{
			return modifyDate;
		}
	}
	
	public string DcIapId
	{
		get
		{
			return dcIapId;
		}
	}
	
	public double DcPrice
	{
		get
		{
			return dcPrice;
		}
	}
	
	public double OffPrice
	{
		get
		{
			return offPrice;
		}
	}
	
	public double Price
	{
		get
		{
			return price;
		}
	}

	public int Rate
	{
		get
		{
			return rate;
		}
	}

	public string StoreIapId
	{
		get
		{
			return storeIapId;
		}
	}

	public string GetStoreIAPInfo()
	{
		// Joins fields with '%', as store id, then Id, then the price formatted by
		// Util.GetUIPrice.
		return StoreIapId + "%" + Id + "%" + Util.GetUIPrice(price);
	}
	
	public string GetDcIAPInfo()
	{
		return DcIapId + "%" + Id;
	}
	
}

public class CategoryProducts : BaseProducts
{
	public CategoryProducts(JSONObject json) : base(json)
	{
	}
}

public class Products : BaseProducts
{
	public Products(JSONObject json) : base(json)
	{
		
	}
}

public class Contents
{
	int id;
	long modifyDate;
	string title;
	int iap;
	
	public Contents(JSONObject json)
	{
		id = Util.ToIntJSon(json, "id");
		modifyDate = Util.ToLongJSon(json, "modifyDate");
		title = Util.ToStringJSon(json, "title");
		iap = Util.ToIntJSon(json, "iap");
	}

	public int Id
	{
		get
		{
			return id;
		}
	}

	public long ModifyDate
	{
		get
		{
			return modifyDate;
		}
	}
	
	public string Title
	{
		get
		{
			return title;
		}
	}
	
	public int Iap
	{
		get
		{
			return iap;
		}
	}

	public ArrayList GetIntList(JSONObject json, string key)
	{
		// Returns null when the JSON text is five characters or fewer, when the key is missing, or
		// when the field has no list.
		if(json.ToString().Length > 5 && json.HasField(key) && json.GetField(key).list != null)
		{
			return json.GetField(key).list;
		}
		return null;
	}
}

public class Single : Contents
{
	string icon;
	long version;
	int point;
	string filePath;
	string fileUrl;
	string fileName;
	List<Packages> packageList;
	DownloadInfo downloadInfo;
	
	public Single(JSONObject json) : base(json)
	{
		icon = Util.ToStringJSon(json, "icon");
		version = Util.ToLongJSon(json, "version");
		point = Util.ToIntJSon(json, "point");
		filePath = Util.ToStringJSon(json, "filePath");
		fileUrl = Util.ToStringJSon(json, "fileUrl");
		
		packageList = new List<Packages>();
	}
	
	public string Icon
	{
		get
		{
			return icon;
		}
	}
	
	public long Version
	{
		get
		{
			return version;
		}
	}
	
	public int Point
	{
		get
		{
			return point;
		}
	}
	
	public bool Purchased
    {
        get;
        set;
    }

	public string FilePath
	{
		get
		{
			return filePath;
		}
	}
	
	public string FileUrl
	{
		get
		{
			return fileUrl;
		}
	}

	public bool Immortal { get; set; }
		
	public string FileName
	{
		get
		{
			if(fileName == null)
			{
				// Takes the last path segment without its extension, so a/b/pack.zip gives pack,
				// and caches it. With no dot, LastIndexOf returns -1 and Substring throws.
				fileName = filePath.Substring(filePath.LastIndexOf("/") + 1);
				fileName = fileName.Substring(0, fileName.LastIndexOf("."));	
			}

			return fileName;	
		}
	}

	public string GetContentsPath()
	{
		return AppAgent.ContentsFolder + FileName;
	}

	public bool ExistContents()
	{
		return Util.ExistFolder(GetContentsPath());
	}

	public string GetPrefVersionKey()
	{
		return "package_version_" + Id;
	}

    public UiContents Owner { get; set; }

	public void EndContentsPlay()
	{
		Owner.EndContentsPlay();
	}
	
	public string GetVersionValue()
	{
		return ModifyDate.ToString() + ":" + Version.ToString();
	}
	
	public bool ExistUpdateVersion()
	{
		string versionValue = GetVersionValue();
		
		// Uses the current value as the default, so a single never stored counts as up to date. An
		// update shows only when the stored modifyDate:version string differs.
		return versionValue != UnityPrefs.GetString(GetPrefVersionKey(), versionValue);
	}

	public bool ReviewOpen { get; set; }

	public bool PurchaeOpen { get; set; }

	public DownloadInfo GetDownloadInfo(UiContents contents)
	{
		// Created with the first UiContents passed; later calls return that same object whatever
		// their argument.
		if(downloadInfo == null)
		{
			downloadInfo = new DownloadInfo(contents, this);
		}
		
		return downloadInfo;
	}

	public void AddPackage(Packages package)
	{
		if(!packageList.Contains(package))
			packageList.Add(package);
	}
	
	bool pkgPurchased;

	public bool PackagePurchased
	{
		get
		{
			// Once any linked package reads as purchased, true is cached and never rechecked.
			if(pkgPurchased)
				return true;

			foreach(Packages pkg in packageList)
			{
				if(pkg.Purchased)
					pkgPurchased = true;
			}

			return pkgPurchased;
		}
	}
}

public class Packages : Contents
{
	string type;
	List<int> singles;
	int sort;
	long createDate;
	string purchaseImg;
	bool purchased;
	
	Category category;
	
	public Packages(JSONObject json) : base(json)
	{
		type = Util.ToStringJSon(json, "type");
		sort = Util.ToIntJSon(json, "sort");
		createDate = Util.ToLongJSon(json, "createDate");
		purchaseImg = Util.ToStringJSon(json, "purchaseImg");
		
		// Registering the image here fills InstanceDB's image list as a side effect of parsing.
		InstanceDB.Instance.AddImage(purchaseImg);
		
		ArrayList list = GetIntList(json, "singles");
		
		singles = new List<int>();
		
		if(null == list)
			return;
		
		for(int i = 0; i < list.Count; i++)
		{
			// Each element is parsed from its text form; a non-numeric element throws.
			singles.Add(int.Parse(list[i].ToString()));
		}
	}

	public string Type
	{
		get
		{
			return type;
		}
	}
	
	public List<int> Singles
	{
		get
		{
			return singles;
		}
	}
	
	public int Sort
	{
		get
		{
			return sort;
		}
	}
	
	public long CreateDate
	{
		get
		{
			return createDate;
		}
	}
	
	public string PurchaseImg
	{
		get
		{
			return purchaseImg;
		}
	}
	
	public bool Purchased
	{
		get
		{
			// True if bought directly, if the full package is owned and this category's order is
			// below PACKAGE_FULL, or if full V2 is owned. So consonant (1) and consists (2) are
			// covered by the full package, while subject word (4) is covered only by V2. Unless
			// the package's own flag is true, category must be set or this throws.
			return purchased || (category.DisplayOrder < Word.PACKAGE_FULL && AppData.Instance.FullPackagePurchased) || AppData.Instance.FullPackageV2Purchased;
		}
		set
		{
			purchased = value;
		}
	}
	
	public string PurchaseKey
	{
		get
		{
			// InstanceDB reads this pref key; a non-zero value marks the package bought.
			return "purchase_package_" + Id;
		}
	}
	
	public Category GetCategory()
	{
		return category;
	}

	public void SetCategory(Category ctg)
	{
		category = ctg;
	}
}

public class Category : Contents
{
	string name;
	List<int> packages;
	int displayOrder;
	string seasonImg;
	string titleImg;
	string frontImg;
	string bannerImg;
	
	public Category(JSONObject json) : base(json)
	{
		name = Util.ToStringJSon(json, "name");
		displayOrder = Util.ToIntJSon(json, "displayOrder");
		seasonImg = Util.ToStringJSon(json, "seasonImg");
		titleImg = Util.ToStringJSon(json, "titleImg");
		frontImg = Util.ToStringJSon(json, "frontImg");
		bannerImg = Util.ToStringJSon(json, "bannerImg");
		
		InstanceDB idb = InstanceDB.Instance;
		idb.AddImage(seasonImg);
		idb.AddImage(titleImg);
		idb.AddImage(frontImg);
		idb.AddImage(bannerImg);
		
		ArrayList list = GetIntList(json, "packages");
		
		packages = new List<int>();
		
		if(null == list)
			return;
		
		for(int i = 0; i < list.Count; i++)
		{
			packages.Add(int.Parse(list[i].ToString()));
		}
	}
	
	public int FreeContentscount
	{
		get
		{
			// Any display order other than consonant or subject word, including the full packages,
			// gets the consists count.
			if(displayOrder == Word.PACKAGE_CONSONANT)
				return Word.WORD_FREE_CONSONANT;
			else if(displayOrder == Word.PACKAGE_SUBJECTWORD)
				return Word.WORD_FREE_SUBJECTWORD;
			
			return Word.WORD_FREE_CONSISTS;
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
	}

	public List<int> Packages
	{
		get
		{
			return packages;
		}
	}

	public int DisplayOrder
	{
		get
		{
			return displayOrder;
		}
	}
	
	public string SeasonImg
	{
		get
		{
			return seasonImg;
		}
	}
	
	public string TitleImg
	{
		get
		{
			return titleImg;
		}
	}
	
	public string FrontImg
	{
		get
		{
			return frontImg;
		}
	}
	
	public string BannerImg
	{
		get
		{
			return bannerImg;
		}
	}
	
	public string WordCardWebPath
	{
		get
		{
			if(displayOrder == Word.PACKAGE_CONSONANT)
				return Word.WORD_URL_CONSONANT;
			else if(displayOrder == Word.PACKAGE_SUBJECTWORD)
				return Word.WORD_URL_SUBJECTWORD;
			
			return Word.WORD_URL_CONSISTS;
		}
	}
	
	public string FolderName
	{
		get
		{
			if(displayOrder == Word.PACKAGE_CONSONANT)
				return Word.WORD_TYPE_CONSONANT;
			else if(displayOrder == Word.PACKAGE_SUBJECTWORD)
				return Word.WORD_TYPE_SUBJECTWORD;
			
			return Word.WORD_TYPE_CONSISTS;
		}
	}
	
	public bool ExistWordCard()
	{
		string folderPath = AppAgent.ContentsFolder;
		
		// Checks a marker folder for each type: the 03 subfolder for consonant, the 02 subfolder
		// for subject word, the type folder for consists. Any other display order checks the
		// contents folder itself.
		if(displayOrder == Word.PACKAGE_CONSONANT)
			folderPath += Word.WORD_TYPE_CONSONANT + "/03";
		else if(displayOrder == Word.PACKAGE_CONSISTS)
			folderPath += Word.WORD_TYPE_CONSISTS;
		else if(displayOrder == Word.PACKAGE_SUBJECTWORD)
			folderPath += Word.WORD_TYPE_SUBJECTWORD + "/02";

		Util.Log(folderPath);
		
		return Util.ExistFolder(folderPath);
	}
}
