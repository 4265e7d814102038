/*
 * Holds the paths of every texture the app loads from Unity's Resources folders and the accessors
 * that pick among them. Most getters pass a fixed path to GetTexture, which calls Resources.Load,
 * so a wrong path returns null rather than throwing. Some getters choose a path from
 * AppAgent.USE_CATEGORY_SUBJECTWORD, a word-type string or a category's display order. The public
 * constants are used by callers that call GetTexture themselves. DeleteMain and UnuseIntro release
 * memory after a texture has been loaded.
 */
using UnityEngine;

public class ResourceLoader
{
	private const string IMAGE_FONT                 = "Image/Font/NanumFont_0";
	private const string IMAGE_INTRO_BG             = "Image/Intro/intro_bg";
	private const string IMAGE_MAIN_ATLAS           = "Image/Main/Main";
	private const string IMAGE_MAIN_V2_ATLAS        = "Image/Main/MainV2";
	private const string IMAGE_MAIN_BG              = "Image/Main/main_bg";
	private const string IMAGE_MAIN_STAR            = "Image/Main/main_star";
	private const string IMAGE_WORD_CAMERA_BG       = "Image/Word/re_camera_bg";
	private const string IMAGE_WORD_CAMERA_FG       = "Image/Word/re_camera_fg";
	private const string IMAGE_WORD_COMMON          = "Image/Word/WordCommon";
	private const string IMAGE_WORD_SUBJECTWORD     = "Image/Word/WordFairy1";
	private const string IMAGE_WORD_LETTERBOX_A     = "Image/Word/bg_a";
	private const string IMAGE_WORD_LETTERBOX_B     = "Image/Word/bg_b";

	public const string IMAGE_POPUP_SETTING         = "Image/Popup/set_bg";
	public const string IMAGE_POPUP_DUPLICATE       = "Image/Popup/pop_info_01";
	public const string IMAGE_POPUP_REVIEW          = "Image/Popup/pop_review_bg";
	public const string IMAGE_POPUP_BENEFIT         = "Image/Popup/pop_info_bg";
	public const string IMAGE_POPUP_SUBJECTWORD_DC  = "Image/Popup/fullpop_coupon02_bg";
	private const string IMAGE_POPUP_DUAL           = "Image/Popup/DualPopup";
	private const string IMAGE_POPUP_CONSISTS       = "Image/Popup/pop_buy_bg_02";
	private const string IMAGE_POPUP_CONSONANT      = "Image/Popup/pop_buy_bg_01";
	private const string IMAGE_POPUP_SUBJECTWORD    = "Image/Popup/pop_buy_bg_03";
	public const string IMAGE_POPUP_DELETE          = "Image/Word/popup_bg01_325,333";
	public const string IMAGE_POPUP_SAVE            = "Image/Word/popup_bg02_325,333";

	/// <summary>
	/// Ends with a slash, so GetContentsAtlas appends the contents type with no separator of its
	/// own.
	/// </summary>
	private const string IMAGE_CONTENTS = "Image/Contents/";

	#region font
	public static Texture2D GetFontTexture()
	{
		return GetTexture (IMAGE_FONT);
	}
	#endregion

	#region MainGame 
	public static Texture2D GetMainAtlas()
	{
		// The V2 main atlas is used only when the subject-word category is enabled; DeleteMain
		// follows the same flag.
		var imagePath = AppAgent.USE_CATEGORY_SUBJECTWORD ? IMAGE_MAIN_V2_ATLAS : IMAGE_MAIN_ATLAS;

		return GetTexture(imagePath);
	}

	public static Texture GetDualPopupAtlas()
	{
		return GetTexture (IMAGE_POPUP_DUAL);
	}

	public static void DeleteMain()
	{

		// Unloads the atlas that GetMainAtlas did not choose. With the flag on, V2 is in use, so
		// the original atlas is released.
		if(AppAgent.USE_CATEGORY_SUBJECTWORD){
			Resources.UnloadAsset (Resources.Load (IMAGE_MAIN_ATLAS));
		}else{
			Resources.UnloadAsset (Resources.Load (IMAGE_MAIN_V2_ATLAS));
		}
	}

	public static Texture2D GetMainBg()
	{
		return GetTexture(IMAGE_MAIN_BG);
	}

	public static Texture2D GetMainStar()
	{
		return GetTexture(IMAGE_MAIN_STAR);
	}

	public static Texture2D GetContentsAtlas(string contentsType)
	{
		return GetTexture(IMAGE_CONTENTS + contentsType);
	}
	#endregion

	#region Word
	public static Texture2D GetWordCommon()
	{
		return GetTexture(IMAGE_WORD_COMMON);
	}

	public static Texture2D GetWordFairy1()
	{
		return GetTexture(IMAGE_WORD_SUBJECTWORD);
	}

	public static Texture2D GetWordTitle(WordMode wordMode, int idx)
	{
		// Only the exact string "subjectword" selects the fairy atlas; every other word type,
		// including null, gets the common atlas.
		if (wordMode.wordType == "subjectword") 
		{
			return GetWordFairy1 ();
		}
		else
		{
			return GetWordCommon ();
		}
	}

	public static Texture2D GetWordBg(string wordType)
	{
		// "myword" uses letterbox B; every other type, including null, uses letterbox A.
		return GetTexture (wordType == "myword" ? IMAGE_WORD_LETTERBOX_B : IMAGE_WORD_LETTERBOX_A);
	}

	public static Texture2D GetWordInfoPopup(bool isDelete)
	{
		return GetTexture (isDelete ? IMAGE_POPUP_DELETE : IMAGE_POPUP_SAVE);
	}

    public static Texture2D GetSubjectWordDC()
    {
        return GetTexture(IMAGE_POPUP_SUBJECTWORD_DC);
    }

	public static Texture2D GetCameraBg()
	{
		return GetTexture (IMAGE_WORD_CAMERA_BG);
	}

	public static Texture2D GetCameraFg()
	{
		return GetTexture (IMAGE_WORD_CAMERA_FG);
	}

	#endregion

	public static Texture2D GetTexture(string path)
	{
		return Resources.Load<Texture2D> (path);
	}


	public static void UnuseIntro()
	{
		// Releases every loaded asset that nothing still references, not only intro assets, so
		// call it once the intro textures are no longer held.
		Resources.UnloadUnusedAssets ();
	}

	public static Texture2D GetFullPackageBackground(Category category)
	{
		// Compares the category's DisplayOrder with the package category constants. Any value
		// other than consonant or consists falls through to the subject-word purchase background.
		if (category.DisplayOrder == Word.PACKAGE_CONSONANT) 
		{
			return GetTexture (IMAGE_POPUP_CONSONANT);
		}
		else if(category.DisplayOrder == Word.PACKAGE_CONSISTS)
		{
			return GetTexture (IMAGE_POPUP_CONSISTS);
		}
		else
		{
			return GetTexture (IMAGE_POPUP_SUBJECTWORD);
		}
	}
}
