/*
 * Saves the Image's sprite texture as a PNG into a device gallery album through NativeGallery and,
 * when the save succeeds, opens the file at the path the callback reports.
 */
using NativeGalleryNamespace;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class AndroidGallerySaver : MonoBehaviour
    {
        #region Variables
        
        [SerializeField]
        private Image image = null;
        
        #endregion

        #region Methods

        public void SaveImageToGallery()
        {
            string album = "Historias para armar/Personajes";
            // The file name is fixed, so each call saves under the same name.
            string fileName = "Test_Image.png";

            // Save the image into the device
            NativeGallery.SaveImageToGallery(image.sprite.texture.EncodeToPNG(), album, fileName, (success, path) =>
            {
                // Open the saved image
                if(success)
                    AndroidContentOpenerWrapper.OpenContent(path);
            });
        }
        #endregion
    }
}
