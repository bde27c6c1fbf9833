// Stand-in for the Standalone File Browser plugin (SFB.StandaloneFileBrowser): native file dialogs.
// There is no dialog here: the save panel answers with the path that a setting chose in place of the
// person. The setting is StandaloneFileBrowser.SavePath when the host sets it, else the environment
// variable PRIVANIA_SAVE_PATH. A folder (one that exists, or a path ending in a separator) answers
// with the default name inside it, the extension added unless the name ends with it, as the dialog
// does; any other path is the answer itself; an empty setting or "cancel" answers "", as a
// cancelled dialog does.
using System;
using System.IO;
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        private const string SavePathVariable = "PRIVANIA_SAVE_PATH";

        static StandaloneFileBrowser()
        {
            Host.Resetting += () => SavePath = null;
        }

        /// <summary>The host's part: what the save panel answers; when null, PRIVANIA_SAVE_PATH decides.</summary>
        public static string SavePath { get; set; }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string setting = SavePath ?? Environment.GetEnvironmentVariable(SavePathVariable);
            if (string.IsNullOrWhiteSpace(setting) || setting.Trim().Equals("cancel", StringComparison.OrdinalIgnoreCase)) return "";
            bool folder = Directory.Exists(setting) || setting.EndsWith(Path.DirectorySeparatorChar) || setting.EndsWith(Path.AltDirectorySeparatorChar);
            if (!folder) return setting;
            bool named = string.IsNullOrEmpty(extension) || defaultName.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase);
            string name = named ? defaultName : defaultName + "." + extension;
            return Path.Combine(setting, name);
        }
    }
}
