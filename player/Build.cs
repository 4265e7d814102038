// The player's helpers for putting scene objects together the way the scene files would.
using UnityEngine;

static class Build
{
	/// <summary>A new object under parent (or at the root), with local position zero and scale one.</summary>
	public static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>A new child object holding a component of type T.</summary>
	public static T Child<T>(Transform parent, string name) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>A new child sprite with its sprite name.</summary>
	public static UISprite Sprite(Transform parent, string name, string spriteName)
	{
		UISprite sprite = Child<UISprite>(parent, name);
		sprite.spriteName = spriteName;
		return sprite;
	}

	/// <summary>A new child slider with its background and the foreground sprite (DownloadInfo colours it).</summary>
	public static UISlider Slider(Transform parent, string name, string spriteName)
	{
		UISlider slider = Child<UISlider>(parent, name);
		Sprite(slider.transform, "Background", spriteName + "_bg");
		slider.foreground = Sprite(slider.transform, "Foreground", spriteName).transform;
		return slider;
	}

	/// <summary>The plain material of the atlases, the font and the camera view.</summary>
	public static Material Material()
	{
		return new Material(Shader.Find("Unlit/Transparent Colored"));
	}

	/// <summary>Registers atlas prefabs: each a UIAtlas with its material (the scripts set its texture).</summary>
	public static void Atlases(params string[] paths)
	{
		foreach (string path in paths)
			EngineHost.RegisterPrefab(path, () =>
			{
				GameObject go = Obj(path.Substring(path.LastIndexOf('/') + 1));
				go.AddComponent<UIAtlas>().spriteMaterial = Material();
				return go;
			});
	}

	/// <summary>A new child label with its text.</summary>
	public static UILabel Label(Transform parent, string name, string text = "")
	{
		UILabel label = Child<UILabel>(parent, name);
		label.text = text;
		return label;
	}
}
