/*
 * Downloads images from URLs and turns them into sprites, using a hidden GameObject that is
 * created on the first request and runs each download as a coroutine. A static count of pending
 * requests is shared with that object. When the count returns to zero, the object is destroyed
 * before the caller's callback runs. A failed request delivers a null sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public static class ImageDownloadUtility
{
    private static ImageDownloader activeDownloader;
    private static int activeRequests;

    public static void GetSprite(string url, Action<Sprite> callback)
    {
        // Unity's overloaded bool check also treats a destroyed downloader as missing.
        if (!activeDownloader)
        {
            activeDownloader = new GameObject("Image Downloader", typeof(ImageDownloader)).GetComponent<ImageDownloader>();
            // Keeps the downloader alive across scene loads so its coroutines keep running.
            UnityEngine.Object.DontDestroyOnLoad(activeDownloader.gameObject);
        }
        activeRequests++;
        activeDownloader.DownloadSprite(url, (sprite) => {
            activeRequests--;
            // With two pending requests, the count goes from 2 to 1 and the object is kept; it
            // goes from 1 to 0 and the object is destroyed.
            if (activeRequests == 0)
            {
                UnityEngine.Object.Destroy(activeDownloader.gameObject);
                activeDownloader = null;
            }
            callback?.Invoke(sprite);
        });
    }

    private class ImageDownloader : MonoBehaviour
    {
        private IEnumerator DownloadingSprite(string url, Action<Sprite> callback)
        {
            Sprite sprite = null;
            var webRequest = UnityWebRequestTexture.GetTexture(url);
            yield return webRequest.SendWebRequest();
            if (!webRequest.isNetworkError && !webRequest.isHttpError)
            {
                var texture = ((DownloadHandlerTexture)webRequest.downloadHandler).texture;
                // The sprite covers the whole texture with a centred pivot.
                var spriteRect = new Rect(0f,0f,texture.width,texture.height);
                var spritePivot = new Vector2(0.5f,0.5f);
                sprite = Sprite.Create(texture, spriteRect, spritePivot);
            }
            // The request is disposed on both the success and the failure path.
            webRequest.Dispose();
            callback?.Invoke(sprite);
        }

        public void DownloadSprite(string url, Action<Sprite> callback) => StartCoroutine(DownloadingSprite(url, callback));
    }
}
