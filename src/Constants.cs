/*
 * Shared constants, such as the 1280 × 720 reference screen size and fixed strings.
 */
using UnityEngine;

public class Constants {

	public const float SCREEN_WIDTH = 1280;
	public const float SCREEN_HEIGHT = 720f;
	public const string APP_ID = "YOUR_APP_ID";
	public const string MAIL_TO = "mailto";
	public const string SPLIT = "%";
}
