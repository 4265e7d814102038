/*
 * Lazily creates one shared instance that loads NGUI UIAtlas prefabs from Resources on first
 * request and caches each in its own field, so later calls return the same atlas object. The main
 * atlas path depends on AppAgent.USE_CATEGORY_SUBJECTWORD.
 */
using UnityEngine;

public class AtlasManager {

	private static AtlasManager inst;

	private UIAtlas mainAtlas;
	private UIAtlas wordCommon;
	private UIAtlas wordSubjectWord;
	
	public static AtlasManager Instance
	{
		get{
			if(inst == null)
			{
				inst = new AtlasManager ();
			}
			return inst;
		}
	}


	public UIAtlas GetMainAtlas()
	{
		if (mainAtlas == null) 
		{
			string path = "Image/Atlas/" + ((AppAgent.USE_CATEGORY_SUBJECTWORD) ? "MainV2" : "Main");

			mainAtlas = GetAtlas(path);
		}

		return mainAtlas;
	}

	public UIAtlas GetWordTitleAtlas(WordMode wordMode, int idx)
	{
		// The "subjectword" type gets its own atlas, and every other word type shares the common
		// atlas.
		if (wordMode.wordType == "subjectword") 
		{
			if (wordSubjectWord == null) 
			{
				wordSubjectWord = GetAtlas ("Image/Atlas/WordFairy1");
			}

			return wordSubjectWord;
		} 
		else 
		{
			if (wordCommon == null) 
			{
				wordCommon = GetAtlas ("Image/Atlas/WordCommon");
			}

			return wordCommon;
		}
	}

	private UIAtlas GetAtlas(string path)
	{
		// Loads the prefab by path and returns its UIAtlas component.
		return (Resources.Load (path) as GameObject).GetComponent<UIAtlas> ();
	}
}
