// Stand-in for the NGUI widgets the app's scripts use. Written from the callers: each widget
// keeps its state in plain members (text, spriteName, mainTexture, alpha ...) that the player
// can print; nothing is drawn. Tweens and the spring move transforms frame by frame.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;   // x, y centre; z, w size
}

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// Gives the widget the size of what it shows, where that is known.
	public virtual void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;

	// With no material given, the widget makes its own for its texture, so the texture is the
	// caller's to destroy.
	public bool hasDynamicMaterial { get { return material == null; } }

	public override void MakePixelPerfect()
	{
		if (mainTexture == null) return;
		width = mainTexture.width;
		height = mainTexture.height;
	}
}

public class UILabel : UIWidget
{
	public UIFont font;
	public string text = "";
}

public class UIFont : MonoBehaviour
{
	public Material material;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

public class UISlider : MonoBehaviour
{
	public Transform foreground;
	[SerializeField] float mValue;
	/// <summary>Kept between 0 and 1.</summary>
	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

// A text field. The label shows the value; OnInput is the typed text arriving (followed by
// Enter): it becomes the value and functionName is sent to eventReceiver.
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public bool selected;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	string mText = "";

	public string value
	{
		get { return mText; }
		set { mText = value ?? ""; if (label != null) label.text = mText; }
	}

	void OnInput(string input)
	{
		value = input;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName);
	}
}

// Lays the active children out in rows of maxPerLine cells, in child order.
public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	public void Reposition()
	{
		int x = 0, y = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (hideInactive && !t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			if (maxPerLine > 0 && ++x >= maxPerLine) { x = 0; ++y; }
		}
	}
}

// Plays a value from `from` (factor 0) to `to` (factor 1) over duration seconds while enabled.
// Play(true) runs forward, Play(false) back. A Once tween that reaches its end disables itself
// and calls eventReceiver.SendMessage(callWhenFinished, this).
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float factor;
	float direction = 1f;

	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		factor += step * direction;
		if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		if (style == Style.Once && (factor >= 1f || factor <= 0f))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this);
			return;
		}
		Sample(factor);
	}

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction, applied at once.
	public void Reset()
	{
		factor = direction < 0f ? 1f : 0f;
		Sample(factor);
	}

	protected abstract void Sample(float f);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;   // Euler angles
	public Vector3 to;
	protected override void Sample(float f) { transform.localEulerAngles = Vector3.Lerp(from, to, f); }
}

// Moves its transform's local position towards target each frame, faster with more strength,
// and switches itself off on arrival.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 p = Vector3.Lerp(transform.localPosition, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		if ((p - target).sqrMagnitude < 0.01f)
		{
			p = target;
			enabled = false;
		}
		transform.localPosition = p;
	}
}

public static class NGUITools
{
	// A copy of prefab as the last child of parent, with the prefab's local position and scale.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		Vector3 pos = t.localPosition, scale = t.localScale;
		t.parent = parent.transform;
		t.localPosition = pos;
		t.localScale = scale;
		return go;
	}

	public static void Destroy(Object obj)
	{
		if (obj != null) Object.Destroy(obj);
	}
}
