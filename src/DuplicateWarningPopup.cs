/*
 * Shows an info image, waits five seconds, then shrinks it by 0.2 per frame until its x scale is
 * 0.1 or less, and closes itself.
 */
using UnityEngine;
using System.Collections;

public class DuplicateWarningPopup : CommonPopup {

	public void SetInfos(PopupManager manager) {
		SetPopupManager(manager, null);
		SetBackgroundForResource("Image/Popup/pop_info_01");
		StartCoroutine(FadeOut());
	}
	
	IEnumerator FadeOut() {
		yield return new WaitForSeconds(5);
		while(transform.localScale.x > 0.1f) {
			transform.localScale -= new Vector3(0.2f,0.2f,0.2f);
			yield return null;
		}
		Close();
	}
}
