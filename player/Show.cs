// The screen as text: the active hierarchy, indented, with what each widget shows.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Show
{
	/// <summary>The active hierarchy from the roots, or from the object found by name or path.</summary>
	public static string Print(string objectName = null)
	{
		StringBuilder sb = new StringBuilder();
		if (objectName != null)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) return "no object " + objectName + "\n";
			Add(sb, go.transform, 0);
			return sb.ToString();
		}
		foreach (Transform root in Roots()) Add(sb, root, 0);
		return sb.ToString();
	}

	static List<Transform> Roots()
	{
		List<Transform> roots = new List<Transform>();
		foreach (Transform t in Object.FindObjectsOfType(typeof(Transform)))
			if (t.parent == null) roots.Add(t);
		return roots;
	}

	static void Add(StringBuilder sb, Transform t, int depth)
	{
		// An inactive object is dropped together with its whole subtree, because the recursion
		// into the children at the end of this method is never reached.
		if (!t.gameObject.activeSelf) return;
		// Two spaces per level of depth, so a grandchild of a root (depth 2) starts after four
		// spaces.
		sb.Append(' ', depth * 2).Append(t.gameObject.name);
		// Where it stands, when moved, turned or scaled, so an animation shows over a few frames.
		Vector3 p = t.localPosition, s = t.localScale;
		// Only x and y are printed, to one decimal with a dot in any locale: a position of (12.34,
		// -5, 3) prints " at (12.3,-5)".
		if (p != Vector3.zero) sb.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:0.#},{1:0.#})", p.x, p.y));
		// Euler angles come back in the range 0 to 360, so a turn of -90 prints as "turned 270".
		if (t.localEulerAngles.z != 0f) sb.Append(string.Format(CultureInfo.InvariantCulture, " turned {0:0.#}", t.localEulerAngles.z));
		if (s != Vector3.one) sb.Append(string.Format(CultureInfo.InvariantCulture, " scaled ({0:0.##},{1:0.##})", s.x, s.y));
		// Each enabled widget on the object gets its own bracket, typed by the first of these
		// checks it matches.
		foreach (UIWidget w in t.GetComponents<UIWidget>())
		{
			if (!w.enabled) continue;
			if (w is UISprite sprite) sb.Append(" [sprite ").Append(sprite.spriteName);
			else if (w is UILabel label) sb.Append(" [label \"").Append(label.text).Append('"');
			else if (w is UITexture texture)
			{
				Texture tex = texture.mainTexture;
				// A missing texture prints "-" and one with an empty name prints "(unnamed)".
				sb.Append(" [texture ").Append(tex == null ? "-" : tex.name == "" ? "(unnamed)" : tex.name);
			}
			else sb.Append(" [widget");
			// An alpha of 0.995 or more would print as "1" under "0.##", so it is left out like a
			// full one, while 0.99 prints as "alpha 0.99".
			if (w.alpha < 0.995f) sb.Append(" alpha ").Append(w.alpha.ToString("0.##", CultureInfo.InvariantCulture));
			sb.Append(']');
		}
		UISlider slider = t.GetComponent<UISlider>();
		if (slider != null) sb.Append(" [slider ").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
		UIPanel panel = t.GetComponent<UIPanel>();
		if (panel != null && panel.alpha < 0.995f) sb.Append(" [panel alpha ").Append(panel.alpha.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
		sb.Append('\n');
		// Children follow in sibling order, one level deeper.
		for (int i = 0; i < t.childCount; i++) Add(sb, t.GetChild(i), depth + 1);
	}
}
