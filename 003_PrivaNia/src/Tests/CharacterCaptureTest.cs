using UnityEngine;

namespace PrivaNia.Tests
{
    /// <summary>
    /// Pressing Space captures the container from the Character layer into Assets/Test
    /// Images/image.png.
    /// </summary>
    public class CharacterCaptureTest : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private SpriteCapturer spriteCapturer = null;

        [SerializeField]
        private RectTransform container = null;

        [SerializeField]
        private CaptureOptions captureOptions = default(CaptureOptions);

        #endregion

        #region MonoBehaviour Callbacks

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
                CaptureScreen();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Capture a test image, will be saved as image.png in the Test Images directory
        /// </summary>
        private void CaptureScreen()
        {
            // NameToLayer returns -1 when the layer does not exist.
            int layer = LayerMask.NameToLayer("Character");

            // Calling the capturer
            spriteCapturer.CaptureSprite(container, layer, (sprite) => {

                // Encode the image as PNG
                byte[] bytes = sprite.texture.EncodeToPNG();

                // Getting the test path
                string testPath = Application.dataPath + "/Test Images";
                // The fixed file name overwrites the previous capture each time.
                string savePath = testPath + "/image.png";

                // Check if the directory exists
                if (!System.IO.Directory.Exists(testPath))
                    System.IO.Directory.CreateDirectory(testPath);

                // Writes the data into the target path
                System.IO.File.WriteAllBytes(savePath, bytes);

                // Opening the file in the default image viewer
                Application.OpenURL(savePath);

            }, captureOptions);
        }
        #endregion
    }
}
