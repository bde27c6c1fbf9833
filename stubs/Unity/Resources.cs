// Stand-in for UnityEngine.Resources and TextAsset. The resources folder is what the host
// registered with Host.AddResource; a text asset is made from its text.
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Every asset of type T at the path, or in the folder of that path and below, in the order registered.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = (path ?? "").Trim('/');
            return Host.resources
                .Where(pair => path.Length == 0 || pair.Key == path || pair.Key.StartsWith(path + "/"))
                .SelectMany(pair => pair.Value)
                .OfType<T>()
                .Where(asset => asset)
                .ToArray();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text ?? "";

        public string text { get; }
    }
}
