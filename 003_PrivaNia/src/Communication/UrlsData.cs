/*
 * Stores, as a Unity asset created from the ScriptableObjects/Communication menu, a development
 * and a production URL for each UrlType, edited through a serializable dictionary. Each getter
 * reads one side of the pair and returns null for a type that has no entry.
 */
using RotaryHeart.Lib.SerializableDictionary;
using System;
using UnityEngine;

namespace PrivaNia.Communication
{
    [CreateAssetMenu(fileName = "URLs Data", menuName = "ScriptableObjects/Communication/URLs Data")]
    public class UrlsData : ScriptableObject
    {
        [Serializable]
        private class UrlsDictionary : SerializableDictionaryBase<UrlType, UrlsPair> { }

        [Serializable]
        private struct UrlsPair
        {
            public string development;
            public string production;
        }

        [SerializeField]
        private UrlsDictionary urls = new UrlsDictionary();

        /// <summary>
        /// A key that exists but holds an empty string returns that empty string, not null;
        /// UrlsManager treats both cases alike.
        /// </summary>
        public string GetDevelopmentUrl(UrlType urlType)
        {
            string url = null;

            if (urls.ContainsKey(urlType))
                url = urls[urlType].development;

            return url;
        }

        public string GetProductionUrl(UrlType urlType)
        {
            string url = null;

            if (urls.ContainsKey(urlType))
                url = urls[urlType].production;

            return url;
        }

    }

}
