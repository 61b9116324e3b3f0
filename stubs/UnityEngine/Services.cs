// Stand-in for Unity's Application, PlayerPrefs, Debug, Physics, WebCamTexture and inspector
// attributes (UnityEngine). A desktop player: URLs and logs go to the console, the camera permission
// is what the host says, and the stand-in world has no colliders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

    public enum UserAuthorization { WebCam }

    public class AsyncOperation
    {
        /// <summary>The operation is finished, so each subscriber is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add => value(this);
            remove { }
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The device, which the host sets before the start: a desktop player unless it says otherwise.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;

        /// <summary>The device's camera permission, which the host sets: a desktop player asks no one.</summary>
        public static bool webCamAuthorized { get; set; } = true;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        public static bool HasUserAuthorization(UserAuthorization mode) => webCamAuthorized;

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            Console.WriteLine("RequestUserAuthorization " + mode);
            return new AsyncOperation();
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            webCamAuthorized = true;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>The file that Save writes and the next run reads.</summary>
        public static string path { get; set; } = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static void SetInt(string key, int value) => Values[key] = value;
        public static int GetInt(string key) => Values.TryGetValue(key, out var value) ? value : 0;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + p.Value));

        internal static void Reset() => values = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(new Ray(origin, direction), out hitInfo, Mathf.Infinity);
    }

    public class WebCamTexture { }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class ExecuteInEditMode : Attribute { }
}
