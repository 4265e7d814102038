/*
 * On enable, loads the texture named by path into the attached UITexture one frame later and makes
 * it visible a frame after that. destoryUnload chooses whether the texture is released on disable
 * or only on destroy.
 */
using UnityEngine;
using System.Collections;

public class TextureSetter : MonoBehaviour {

	public string path;
	public bool destoryUnload;

	void OnEnable()
	{
		StartCoroutine (LoadTexture ());
	}

	IEnumerator LoadTexture()
	{
		yield return null;
		GetComponent<UITexture> ().mainTexture = ResourceLoader.GetTexture (path);

		yield return null;

		GetComponent<UITexture> ().alpha = 1f;
		Resources.UnloadUnusedAssets();
	}

	void OnDisable()
	{
		if (destoryUnload) {
			return;
		}

		Resources.UnloadAsset(GetComponent<UITexture> ().mainTexture);
		Resources.UnloadUnusedAssets ();
	}

	void OnDestroy()
	{
		if (!destoryUnload) {
			return;
		}
		Resources.UnloadAsset(GetComponent<UITexture> ().mainTexture);
		Resources.UnloadUnusedAssets ();
	}
}
