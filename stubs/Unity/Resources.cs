// Stand-in for UnityEngine.Resources and TextAsset. The resources folder is empty: nothing here is
// loaded from it; a text asset is made from its text.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Every asset of type T at the path: none, as the folder is empty.</summary>
        public static T[] LoadAll<T>(string path) where T : Object => Array.Empty<T>();
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text ?? "";

        public string text { get; }
    }
}
