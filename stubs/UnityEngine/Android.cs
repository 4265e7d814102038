// Stand-in for the Android host activity (UnityPlayer.currentActivity) that the app reaches through
// AndroidJavaClass / AndroidJavaObject. It answers back the way the Android side does, with
// UnitySendMessage(object, method, text), delivered on the main loop in the next frame.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) => Dispatch(methodName, args);
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)Dispatch(methodName, args);

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
                return (FieldType)(object)new AndroidJavaObject(HostActivity.ClassName);
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
        }

        object Dispatch(string methodName, object[] args)
        {
            if (className != HostActivity.ClassName)
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
            return HostActivity.Call(methodName, args);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>The host activity: device facts, dialogs, the store, push registration, the lesson
    /// player and the links it opens. Every call is printed as "[host] name(args)".</summary>
    public static class HostActivity
    {
        internal const string ClassName = "com.unity3d.player.UnityPlayerActivity";
        static bool storePays;
        // The store's record: in memory only, so it outlives a restart of the app but not the test.
        static readonly JsonArray purchases = new JsonArray();

        /// <summary>For tests only: when true the store completes purchases (records them and sends
        /// NativeManager PurchaseSuccess); by default it leaves them unpaid and answers nothing.
        /// False also forgets what it recorded, as at the end of a test.</summary>
        public static void SetStorePaysForTest(bool pays)
        {
            storePays = pays;
            if (!pays) purchases.Clear();
        }

        internal static void Forget() => storePays = false;

        internal static object Call(string name, object[] args)
        {
            string arg = args.Length > 0 ? args[0] as string ?? "" : "";
            Console.WriteLine("[host] " + name + "(" + string.Join(", ", Array.ConvertAll(args, a => "\"" + a + "\"")) + ")");
            switch (name)
            {
                case "getDeviceID": return DeviceId();
                case "getMarket": return "G";
                case "getVersion": return EngineHost.AppVersion;
                case "getLocale": return EngineHost.AppLocale;
                case "useLog": return true;
                case "showMessage": ShowMessage(arg); break;
                case "showToastMessage": Console.WriteLine("[host] toast: " + arg); break;
                case "purchase": Purchase(arg); break;
                case "restore": Restore(); break;
                case "registerGCM": Send("NativeManager", "RegPushServer", "push-" + Guid.NewGuid().ToString("N")); break;
                case "playContents": PlayContents(arg); break;
                case "appUpdate":
                    Console.WriteLine("[host] update notice: " + arg);
                    // "force%message%marketUrl": a forced update stops at the market page.
                    if (arg.StartsWith("Y%")) Console.WriteLine("[host] opens the market page for: " + arg.Substring(arg.LastIndexOf('%') + 1));
                    else Send("NativeManager", "ContinueApp", "");
                    break;
                case "escapeKeyDown":
                case "quit": Application.Quit(); break;
                case "goMarketLink": Console.WriteLine("[host] opens the market page for: " + arg); break;
                case "openApp": Console.WriteLine("[host] opens the app (or its market page) for: " + arg); break;
                case "sendEmail": Console.WriteLine("[host] opens the mail composer to the support address"); break;
                case "openPororoTV": Console.WriteLine("[host] opens the TV video app"); break;
                default: throw new AndroidJavaException("java.lang.NoSuchMethodError: " + name);
            }
            return null;
        }

        /// <summary>UnitySendMessage: delivered in the next frame to the active object of that name.</summary>
        static void Send(string objectName, string method, string message)
        {
            Console.WriteLine("[host] -> " + objectName + " " + method + "(\"" + message + "\")");
            EngineHost.Post(() =>
            {
                var go = GameObject.Find(objectName);
                if (go == null) Console.WriteLine("[host] UnitySendMessage: object " + objectName + " not found!");
                else go.SendMessage(method, message);
            });
        }

        static string DeviceId()
        {
            var file = Path.Combine(EngineHost.PersistentDataPath, "host_device_id");
            if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N").ToUpperInvariant());
            return File.ReadAllText(file).Trim();
        }

        /// <summary>"title%text[%Y]" is a two-button dialog; anything else a one-button notice.</summary>
        static void ShowMessage(string message)
        {
            var parts = message.Split('%');
            if (parts.Length >= 2)
                Console.WriteLine("[host] dialog \"" + parts[0] + "\": " + parts[1] + "  [Yes] [No]  (Yes = send: NativeManager DialogYes)");
            else
                Console.WriteLine("[host] notice: " + message + "  [OK]");
        }

        /// <summary>"iapId%id%price%name": unpaid unless a test made the store pay.</summary>
        static void Purchase(string info)
        {
            string iapId = info.Split('%')[0];
            if (!storePays)
            {
                Console.WriteLine("[host] store: the purchase of " + iapId + " was not paid; nothing is sent back");
                return;
            }
            var receipt = new JsonObject
            {
                ["orderId"] = "GPA.0000-0000-0000-" + (10000 + purchases.Count),
                ["packageName"] = "app.package",
                ["productId"] = iapId,
                ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0,
                ["purchaseToken"] = Guid.NewGuid().ToString("N"),
            };
            purchases.Add(receipt.DeepClone());
            Console.WriteLine("[host] store: paid " + iapId);
            Send("NativeManager", "PurchaseSuccess", new JsonObject { ["receipt"] = receipt }.ToJsonString());
        }

        /// <summary>"" when nothing was bought, else [{"receipt": {...}}, ...].</summary>
        static void Restore()
        {
            var answer = new JsonArray();
            foreach (var r in purchases) answer.Add(new JsonObject { ["receipt"] = r.DeepClone() });
            Send("NativeManager", "PurchaseRestore", answer.Count == 0 ? "" : answer.ToJsonString());
        }

        /// <summary>Lists the lesson's files, then reports the end of playing.</summary>
        static void PlayContents(string path)
        {
            if (Directory.Exists(path))
            {
                var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                Console.WriteLine("[host] plays the lesson in " + path + " (" + files.Length + " files):");
                foreach (var f in files) Console.WriteLine("[host]   " + Path.GetRelativePath(path, f));
            }
            else Console.WriteLine("[host] no lesson folder at " + path);
            Send("NativeManager", "EndContentsPlay", "");
        }
    }
}
