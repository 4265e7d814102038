/*
 * Asks the camera manager to switch cameras when this object's collider is clicked.
 */
using UnityEngine;

public class ModeChanger : MonoBehaviour 
{
	public CamManager camManager = null;

	void OnMouseDown( )
	{
		camManager.ChangeCamera();
	}

}
