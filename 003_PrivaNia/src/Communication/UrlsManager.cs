/*
 * Serves URLs from the assigned UrlsData asset, always reading the development side, and logs a
 * warning when a type has no URL.
 */
using PrivaNia.Common;
using UnityEngine;

namespace PrivaNia.Communication
{
    public class UrlsManager : SingletonMonoBehaviour<UrlsManager>
    {
        /// <summary>
        /// Must be assigned in the Inspector, because GetUrl dereferences it directly.
        /// </summary>
        [SerializeField]
        private UrlsData urlsData = null;

        public string GetUrl(UrlType urlType)
        {
            string url = urlsData.GetDevelopmentUrl(urlType);

            // The warning passes this GameObject as context, and the null or empty value is still
            // returned, so callers must handle it.
            if (string.IsNullOrEmpty(url))
                Debug.LogWarning("The URL for '" + urlType + "' was not provided for the current profile.", gameObject);

            return url;
        }

    }

}
