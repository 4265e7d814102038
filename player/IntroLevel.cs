// Level 0 "Intro" as the scene file would hold it: the intro screen with its progress bar, the car
// that keeps driving through the menu art, the IntroManager and a NativeManager pointing at it.
using System.Collections.Generic;
using UnityEngine;

public static class IntroLevel
{
	/// <summary>
	/// Create builds the level under a UIRoot that holds a camera and the "Mother" panel. Every
	/// visible piece of the intro hangs under that panel. The IntroManager and the NativeManager
	/// are separate root objects, made last so they can be handed references to parts that already
	/// exist.
	/// </summary>
	public static void Create()
	{
		UIRoot root = Build.Obj("UIRoot").AddComponent<UIRoot>();
		Transform r = root.transform;
		Build.Child<Camera>(r, "Camera");
		UIPanel mother = Build.Child<UIPanel>(r, "Mother");
		Transform m = mother.transform;

		UITexture background = Build.Child<UITexture>(m, "Background");
		// The background gets its image by resource path through TextureSetter, not by a texture
		// assigned here.
		background.gameObject.AddComponent<TextureSetter>().path = "Image/Intro/intro_bg";

		Transform header = Build.Obj("Header", m).transform;
		// The header's y of 302 matches the header MainLevel builds, so the title sits where the
		// main screen's header will be.
		header.localPosition = new Vector3(0, 302, 0);
		Build.Sprite(header, "Title", "intro_title");
		Transform tails = Build.Obj("Tails", m).transform;
		tails.localPosition = new Vector3(480, -340, 0);
		Build.Sprite(tails, "Copyright", "intro_copyright");

		UITexture friends = Build.Child<UITexture>(m, "Friends");
		AniTextureChanger changer = friends.gameObject.AddComponent<AniTextureChanger>();
		changer.texture = friends;
		// AniTextureChanger swaps the friends texture between these two resource paths. It needs
		// both the texture reference and the list.
		changer.spriteList = new List<string> { "Image/Intro/intro_friends_01", "Image/Intro/intro_friends_02" };

		// Build.Slider derives the sprite names from its argument: "intro_bar_bg" for the
		// background and "intro_bar" for the foreground.
		UISlider progress = Build.Slider(m, "Progress", "intro_bar");
		progress.transform.localPosition = new Vector3(-380, -255, 0);

		MoveNextMenu car = Car(m, "IntroCar");
		// At x -900 the car starts to the left of the centre.
		car.transform.localPosition = new Vector3(-900, -200, 0);

		IntroManager intro = Build.Obj("IntroManager").AddComponent<IntroManager>();
		intro.install = false;
		intro.root = root;
		intro.mother = mother;
		intro.background = background;
		intro.header = header;
		intro.tails = tails;
		intro.progress = progress;

		// This NativeManager gets only introManager. The main level's NativeManager gets
		// mainManager instead.
		Build.Obj("NativeManager").AddComponent<NativeManager>().introManager = intro;
	}

	/// <summary>The car MoveNextMenu drives: body, driver, three riders and two turning wheels.</summary>
	public static MoveNextMenu Car(Transform parent, string name)
	{
		// MainLevel also calls Car to build the NextMenu car on the contents page. The BoxCollider
		// lets a tap reach the object, and PlayerCommands.Run drops input for an object whose
		// collider is disabled.
		GameObject go = Build.Obj(name, parent);
		go.AddComponent<BoxCollider>();
		MoveNextMenu car = go.AddComponent<MoveNextMenu>();
		car.car = Build.Sprite(go.transform, "Body", "main_go_body");
		car.character = Build.Sprite(go.transform, "Driver", "main_go_000");
		car.char01 = Build.Sprite(go.transform, "Char01", "main_go_01");
		car.char02 = Build.Sprite(go.transform, "Char02", "main_go_02");
		car.char03 = Build.Sprite(go.transform, "Char03", "main_go_03");
		// Both wheels use the same sprite, and each gets its own AniWheel. They stay at local
		// position zero.
		Build.Sprite(go.transform, "WheelFront", "main_go_wheel").gameObject.AddComponent<AniWheel>();
		Build.Sprite(go.transform, "WheelBack", "main_go_wheel").gameObject.AddComponent<AniWheel>();
		return car;
	}
}
