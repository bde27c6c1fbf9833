// Stand-in for UnityEngine.Application and Screen: the player's folders, settings and quitting.
// The folders come from environment variables read each time (PRIVANIA_PERSISTENT_DATA_PATH,
// PRIVANIA_STREAMING_ASSETS_PATH, PRIVANIA_DATA_PATH). Quitting asks the wantsToQuit handlers as
// Unity does, whether the user closes the window (RequestQuit) or the program calls Quit, and then
// sends OnApplicationQuit to the live scripts. OpenURL opens nothing: it records and prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        /// <summary>Every URL that OpenURL was given since the last reset, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>True once a quit has been accepted, while OnApplicationQuit goes out and after.</summary>
        private static bool IsQuitting { get; set; }

        /// <summary>True once the player has quit.</summary>
        public static bool HasQuit { get; private set; }

        public static event Func<bool> wantsToQuit;

        static Application()
        {
            Host.Resetting += () =>
            {
                OpenedUrls.Clear();
                IsQuitting = HasQuit = false;
                wantsToQuit = null;
                version = "1.0";
                platform = CurrentPlatform();
                isEditor = false;
            };
        }

        /// <summary>Set by the host: the player's version.</summary>
        public static string version { get; set; } = "1.0";

        /// <summary>Set by the host: the platform the player runs on; the machine's own by default.</summary>
        public static RuntimePlatform platform { get; set; } = CurrentPlatform();

        /// <summary>False: the stand-in plays the built player. A host may set it to run the editor's paths.</summary>
        public static bool isEditor { get; set; }

        /// <summary>PRIVANIA_PERSISTENT_DATA_PATH, or a folder under the system temp folder; made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Folder("PRIVANIA_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "PrivaNia", "PersistentData"));
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>PRIVANIA_DATA_PATH, or PrivaNia_Data under the current folder, as a player's data folder.</summary>
        public static string dataPath => Folder("PRIVANIA_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "PrivaNia_Data"));

        /// <summary>PRIVANIA_STREAMING_ASSETS_PATH, or StreamingAssets in the data folder, as in a player.</summary>
        public static string streamingAssetsPath => Folder("PRIVANIA_STREAMING_ASSETS_PATH", Path.Combine(dataPath, "StreamingAssets"));

        private static string Folder(string variable, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return Path.GetFullPath(string.IsNullOrEmpty(value) ? fallback : value).TrimEnd(Path.DirectorySeparatorChar);
        }

        private static RuntimePlatform CurrentPlatform()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
            return RuntimePlatform.LinuxPlayer;
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>The host's part: the user closes the player's window. True if the player quit.</summary>
        public static bool RequestQuit() => TryQuit();

        /// <summary>As in Unity, the quit can still be cancelled by a wantsToQuit handler that returns false.</summary>
        public static void Quit() => TryQuit();

        private static bool TryQuit()
        {
            if (IsQuitting) return HasQuit;
            var handlers = wantsToQuit;
            if (handlers != null)
                foreach (Func<bool> handler in handlers.GetInvocationList())
                    if (!handler()) return false;
            IsQuitting = true;
            foreach (var behaviour in Host.behaviours.ToArray())
                if (!behaviour.IsDestroyed) behaviour.Invoke(LifecycleMethod.OnApplicationQuit);
            PlayerPrefs.Save();
            HasQuit = true;
            return true;
        }
    }

    public static class Screen
    {
        /// <summary>Set by the host: the window's size in pixels.</summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

        static Screen()
        {
            Host.Resetting += () =>
            {
                width = 1920;
                height = 1080;
            };
        }
    }
}
