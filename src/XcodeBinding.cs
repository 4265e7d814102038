/*
 * Declares private static extern functions bound to native code, passing strings or flags and
 * sometimes returning a string or bool; the class holds no state and adds no managed logic around
 * the calls.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class XcodeBinding : MonoBehaviour {
	#region dllImport
	/// <summary>
	/// The "__Internal" name binds each call to native code statically linked into the player
	/// binary itself, as iOS builds require, rather than to a separately loaded library.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _showMessageOneButton(string msg);
	
	[DllImport("__Internal")]
	private static extern void _showMessageTwoButton(string msg);
	
	[DllImport("__Internal")]
	private static extern void _appUpdateForce(string msg);

	[DllImport("__Internal")]
	private static extern void _appUpdate(string msg);
	
	[DllImport("__Internal")]
	private static extern void _showToast(string msg);
	
	[DllImport("__Internal")]
	private static extern void _playContents(string contentsPath);

	[DllImport("__Internal")]
	private static extern void _goMarket(string url);

	[DllImport("__Internal")]
	private static extern void _openApp(string infos);

	

	[DllImport("__Internal")]
	private static extern string _getVersion();

	[DllImport("__Internal")]
	private static extern string _purchase(string pid);

	[DllImport("__Internal")]
	private static extern string _getDeiveID();

	[DllImport("__Internal")]
	private static extern void _checkPush();

	[DllImport("__Internal")]
	private static extern void _sendEmail();

	[DllImport("__Internal")]
	private static extern void _restoreIAP();

	/// <summary>
	/// With no MarshalAs attribute, this bool return is marshaled as a four-byte integer.
	/// </summary>
	[DllImport("__Internal")]
	private static extern bool _noUseICloud(string path);

	[DllImport("__Internal")]
	private static extern void _nonSleepPhone(bool indicateIdle);

	[DllImport("__Internal")]
	private static extern bool _useLog();
	#endregion
}
