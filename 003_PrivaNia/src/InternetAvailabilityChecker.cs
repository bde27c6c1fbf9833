/*
 * Reports through a callback whether a URL answers a GET request. The request runs as a coroutine
 * on the MonoBehaviour passed to the constructor.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivaNia
{
    public class InternetAvailabilityChecker
    {
        private MonoBehaviour monoBehaviour = null;
        public InternetAvailabilityChecker(MonoBehaviour monoBehaviour)
        {
            this.monoBehaviour = monoBehaviour;
        }

        /// <summary>
        /// A null or empty URL reports false at once, before this method returns. Any other URL
        /// gets its answer later, once the request finishes.
        /// </summary>
        public void CheckInternetConnection(string urlToPing, Action<bool> result)
        {
            if (string.IsNullOrEmpty(urlToPing))
            {
                result(false);
            }
            else
            {
                monoBehaviour.StartCoroutine(CheckInternetConnectionCoroutine(urlToPing, result));
            }
        }

        private IEnumerator CheckInternetConnectionCoroutine(string url, Action<bool> result)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                // Any reply that is neither a network error nor an HTTP error counts as reachable.
                // The using block disposes the request after the callback runs.
                if (request.isNetworkError || request.isHttpError)
                {
                    result(false);
                }
                else
                {
                    result(true);
                }
            }
        }
    }
}
