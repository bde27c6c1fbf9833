// Stand-in for the Native Gallery plugin (NativeGallery): saving media to the device's gallery. The
// gallery here is a folder: NativeGallery.GalleryPath when the host sets it, else the environment
// variable PRIVANIA_GALLERY_PATH, else "PrivaNia Gallery" in the temp folder. An image is written
// under its album's sub-folder, and the callback is told at once whether it was saved, and where.
using System;
using System.IO;
using UnityEngine;

namespace NativeGalleryNamespace
{
    public static class NativeGallery
    {
        private const string GalleryPathVariable = "PRIVANIA_GALLERY_PATH";

        public delegate void MediaSaveCallback(bool success, string path);

        static NativeGallery()
        {
            Host.Resetting += () => GalleryPath = null;
        }

        /// <summary>The host's part: the gallery folder; when null, PRIVANIA_GALLERY_PATH or the temp folder.</summary>
        public static string GalleryPath { get; set; }

        public static void SaveImageToGallery(byte[] mediaBytes, string album, string filename, MediaSaveCallback callback = null)
        {
            string gallery = GalleryPath ?? Environment.GetEnvironmentVariable(GalleryPathVariable);
            if (string.IsNullOrEmpty(gallery)) gallery = Path.Combine(Path.GetTempPath(), "PrivaNia Gallery");
            string path = Path.Combine(gallery, album ?? "", filename);
            bool success;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, mediaBytes);
                success = true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                success = false;
            }
            callback?.Invoke(success, success ? path : null);
        }
    }
}
