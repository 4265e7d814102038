// Stand-in for the Unity engine: Transform and the engine's own components (colliders, camera,
// audio source).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds a parent and child tree of local position, rotation and scale, and works out world
    /// values by composing them up the parent chain. Reparenting saves each object's
    /// activeInHierarchy first, so that Refresh can stop coroutines and resync components whose
    /// state flipped.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> kids = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        /// <summary>Angles in 0..360, read back from the rotation.</summary>
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale, p);

        static Vector3 Div(Vector3 a, Vector3 b, Vector3 keep) =>
            new Vector3(b.x != 0 ? a.x / b.x : keep.x, b.y != 0 ? a.y / b.y : keep.y, b.z != 0 ? a.z / b.z : keep.z);

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

        /// <summary>Setting the parent keeps the world position, rotation and scale, and makes this the
        /// last child.</summary>
        public Transform parent { get => parentT; set => SetParent(value, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            var tree = Tree();
            var before = tree.ConvertAll(g => g.activeInHierarchy);
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            Link(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                if (p != null) ls = Div(ws, p.lossyScale, ls);
            }
            Refresh(tree, before);
        }

        public int childCount => kids.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws its own exception for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) => kids[index];

        internal void Link(Transform p)
        {
            parentT?.kids.Remove(this);
            parentT = p;
            p?.kids.Add(this);
        }

        /// <summary>This object and everything below it, parents first.</summary>
        internal List<GameObject> Tree()
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++) foreach (var k in list[i].transform.kids) list.Add(k.go);
            return list;
        }

        /// <summary>Messages for the objects of a tree whose activeInHierarchy changed.</summary>
        internal static void Refresh(List<GameObject> tree, List<bool> before)
        {
            for (int i = 0; i < tree.Count; i++)
            {
                var g = tree[i];
                if (g.destroyed || g.activeInHierarchy == before[i]) continue;
                if (before[i])
                    foreach (var c in g.comps) if (c is MonoBehaviour b) EngineHost.StopRoutines(b, r => true);
                foreach (var c in g.comps.ToArray()) c.Sync();
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    /// <summary>An orthographic camera.</summary>
    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Starts at 1 in this stub, while a new Unity camera has an orthographic size of 5.
        /// </summary>
        public float orthographicSize { get; set; } = 1;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in EngineHost.objects)
                    if (!go.destroyed && go.tag == "MainCamera" && go.activeInHierarchy)
                        foreach (var c in go.comps) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        /// <summary>Pixels from the bottom left of the screen; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float pw = Screen.width * rect.width, ph = Screen.height * rect.height;
            float halfH = orthographicSize, halfW = orthographicSize * pw / ph;
            return new Vector3(Screen.width * rect.x + (v.x / halfW + 1) / 2 * pw,
                               Screen.height * rect.y + (v.y / halfH + 1) / 2 * ph, v.z);
        }
    }

    /// <summary>Plays nothing: prints what would play.</summary>
    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float panLevel { get; set; } = 1;
        /// <summary>
        /// Worked out from Time.time and clip.length, not from real playback. A clip that does not
        /// loop counts as playing until its length has passed since Play.
        /// </summary>
        public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length);

        public void Play()
        {
            Console.WriteLine("AudioSource " + go.objName + ": play " + (clip == null ? "(no clip)" : clip.name));
            playing = clip != null;
            startedAt = Time.time;
        }

        public void Stop()
        {
            Console.WriteLine("AudioSource " + go.objName + ": stop");
            playing = false;
        }
    }
}
