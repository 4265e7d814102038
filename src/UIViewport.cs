using UnityEngine;

/// <summary>
/// Viewport camera makes it possible to easily combine a camera that's always at the same depth and
/// a camera that has a specific size (either orthographic, both leading to a specific number of pixels displayed)
/// or a specific field of view (if the camera has perspective projection).
/// In most situations it means that you can have a camera that displays the game world at a specific zoom,
/// while still being able to have UI that is always pixel-perfect.
/// It's also possible to use it with the viewport rectangle, if you want to achieve a split-screen game for example.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Screen points are divided by the screen size to give a 0..1 viewport rect, with the
			// bottom-right y as the origin because screen y grows upward. At 1280x720 with tl
			// (320,540) and br (960,180), the rect is (0.25, 0.25, 0.5, 0.5).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			// The orthographic size follows the rect height so the zoom matches fullSize; a height
			// of 0.5 with fullSize 1 gives 0.5.
			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
