/*
 * IUrlOpener that hands the URL straight to Unity's Application.OpenURL.
 */
using UnityEngine;

namespace PrivaNia
{
    public class UnityDefaultUrlOpener : IUrlOpener
    {
        public void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }
    }
}
