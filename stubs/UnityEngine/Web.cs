// Stand-in for the Unity engine: WWW downloads (file:// and http://) and the device cameras
// (WebCamTexture).
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Fetches in the background; http goes through HttpWebRequest, so
    /// WebRequest.DefaultWebProxy (http_proxy) applies.</summary>
    public class WWW : IDisposable
    {
        readonly string address;
        volatile bool done;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            address = url;
            Task.Run(Fetch);
        }

        void Fetch()
        {
            try
            {
                if (address.StartsWith("file://"))
                {
                    string path = address.Substring(7);
                    if (path.StartsWith("/")) path = "/" + path.TrimStart('/');
                    data = File.ReadAllBytes(Uri.UnescapeDataString(path));
                }
                else
                {
                    var request = (HttpWebRequest)WebRequest.Create(address);
                    using var response = request.GetResponse();
                    using var stream = response.GetResponseStream();
                    var buffer = new MemoryStream();
                    stream.CopyTo(buffer);
                    data = buffer.ToArray();
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse r)
            {
                failure = (int)r.StatusCode + " " + r.StatusDescription;
            }
            catch (Exception e) { failure = e.Message; }
            finally { done = true; }
        }

        public bool isDone => done;
        public string error => done ? failure : null;
        public byte[] bytes => done && data != null ? data : new byte[0];

        /// <summary>A new texture each time, sized from the image header (8x8 if not an image).</summary>
        public Texture2D texture => Texture2D.FromBytes(bytes);

        public AudioClip audioClip
        {
            get
            {
                string file = Path.GetFileName(address.Split('?')[0]);
                var clip = AudioClip.FromBytes(bytes, Path.GetExtension(file));
                clip.objName = Path.GetFileNameWithoutExtension(file);
                return clip;
            }
        }

        public void Dispose() { }
    }

    public struct WebCamDevice
    {
        internal string id;
        public string name => id;
    }

    /// <summary>Two cameras, "front" (640x480) and "back" (1280x720), whose frames are a colour
    /// pattern that moves with the frame count.</summary>
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice { id = "front" },
            new WebCamDevice { id = "back" },
        };

        public string deviceName { get; set; } = "front";
        public bool isPlaying { get; private set; }
        bool Back => deviceName == "back";
        // Before it plays a camera reports 16x16, as on a device.
        public override int width => isPlaying ? (Back ? 1280 : 640) : 16;
        public override int height => isPlaying ? (Back ? 720 : 480) : 16;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[device] camera " + deviceName + " on");
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine("[device] camera " + deviceName + " off");
        }

        /// <summary>The current frame, bottom row first.</summary>
        public Color[] GetPixels()
        {
            int w = width, h = height;
            float shade = (Time.frameCount + (Back ? 30 : 0)) % 60 / 60f;
            var frame = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    frame[y * w + x] = new Color((float)x / w, (float)y / h, shade, 1);
            return frame;
        }
    }
}
