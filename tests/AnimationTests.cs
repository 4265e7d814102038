// The shared rules of the scene animations, the button click and the viewport camera.
using UnityEngine;
using Xunit;

public class AnimationTests
{
	[Fact]
	public void AnAnimationKeepsItsOriginalsRestartsFromThemOnEnableAndStaysStillWhenStopped()
	{
		// boot: false gives fresh app statics, a server and a temporary device folder but loads no
		// level, so only the objects built here run.
		using (AppRun app = new AppRun(boot: false))
		{
			GameObject wheel = new GameObject("Wheel");
			wheel.transform.localEulerAngles = new Vector3(0, 0, 30);
			wheel.AddComponent<AniWheel>();
			GameObject still = new GameObject("Still");
			// stopAnimation is set before any frame, so this wheel must keep its default angle of
			// 0.
			still.AddComponent<AniWheel>().stopAnimation = true;
			// Counted in frames, not seconds: the animations step once a frame.
			for (int i = 0; i < 3; i++) EngineHost.Frame();
			Assert.NotEqual(30f, wheel.transform.localEulerAngles.z, 1);
			Assert.Equal(0f, still.transform.localEulerAngles.z, 1);

			// Toggling fires OnEnable; the 25 and then 20 asserted below mean it restarts from the
			// original 30 and moves 5 degrees a frame.
			wheel.SetActive(false);
			wheel.SetActive(true);
			Assert.Equal(25f, wheel.transform.localEulerAngles.z, 1);
			EngineHost.Frame();
			Assert.Equal(20f, wheel.transform.localEulerAngles.z, 1);
		}
	}

	[Fact]
	public void AClickFadesAndGrowsTheButtonOnceThenPutsItBack()
	{
		using (AppRun app = new AppRun(boot: false))
		{
			GameObject button = new GameObject("Button");
			UISprite sprite = button.AddComponent<UISprite>();
			button.AddComponent<AniButton>();
			// The second click must not compound: alpha and scale stay one step from 1 (0.95 and
			// 1.05), not 0.9025 and 1.1025.
			button.SendMessage("OnClick");
			button.SendMessage("OnClick");
			Assert.Equal(0.95f, sprite.alpha, 3);
			Assert.Equal(1.05f, button.transform.localScale.x, 3);
			// Twenty frames are enough here for the effect to end and restore alpha 1 and unit
			// scale.
			for (int i = 0; i < 20; i++) EngineHost.Frame();
			Assert.Equal(1f, sprite.alpha);
			Assert.Equal(Vector3.one, button.transform.localScale);
		}
	}

	[Fact]
	public void TheViewportCameraFollowsItsCornersOnScreen()
	{
		using (AppRun app = new AppRun(boot: false))
		{
			Camera source = new GameObject("Source").AddComponent<Camera>();
			GameObject go = new GameObject("Viewport");
			Camera cam = go.AddComponent<Camera>();
			UIViewport viewport = go.AddComponent<UIViewport>();
			viewport.sourceCamera = source;
			viewport.topLeft = new GameObject("TopLeft").transform;
			viewport.bottomRight = new GameObject("BottomRight").transform;
			// With an orthographic size of 1 at 1280x720 these stand at screen (320,540) and (960,180).
			source.orthographicSize = 1;
			viewport.topLeft.position = new Vector3(-8f / 9f, 0.5f, 0);
			viewport.bottomRight.position = new Vector3(8f / 9f, -0.5f, 0);
			EngineHost.Frame();
			// Corners at pixel x 320 to 960 and y 180 to 540 give viewport x and y 0.25 to 0.75,
			// hence this rect; the size 0.5 is the source size 1 scaled by the rect height 0.5.
			Assert.Equal(new Rect(0.25f, 0.25f, 0.5f, 0.5f), cam.rect);
			Assert.Equal(0.5f, cam.orthographicSize);
		}
	}
}
