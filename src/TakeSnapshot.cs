/*
 * On click, asks the camera manager for a snapshot or a screenshot, depending on snapshotMode.
 * FileCopy captures a screenshot and, after a delay, copies it from persistent data to the
 * device's download folder.
 */
using UnityEngine;
using System.Collections;

public class TakeSnapshot : MonoBehaviour 
{
	public CamManager camManager = null;
	public bool snapshotMode = false;

	void OnMouseDown( )
	{
		if( snapshotMode == true )
		{
			camManager.TakeSnapshot();
		}
		else
		{
			camManager.TakeScreenshot();
		}
		Util.Log( snapshotMode );
	}

	IEnumerator FileCopy( float delaySecond )
	{
		string fileName = CamManager.GetCaptureFileName();

		Application.CaptureScreenshot( fileName );

		yield return new WaitForSeconds( delaySecond );

		System.IO.File.Copy ( Application.persistentDataPath + "/" + fileName, "/sdcard/Download/" + fileName );
	}
}
