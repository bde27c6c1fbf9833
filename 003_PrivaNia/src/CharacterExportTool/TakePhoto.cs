/*
 * Captures the capture camera's render texture into a Texture2D and previews it. The image is then
 * either exported as a PNG named after the selected character or discarded. DownloadButtonClick
 * captures the image, assigns it to both preview images, triggers the photo animation and opens
 * the preview panel. The confirm and discard buttons each close the panel again. Start must have
 * run before a confirm, because it fetches the exporter that Save uses.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.DataHandling;

namespace PrivaNia.CharacterExportTool
{
    public class TakePhoto : MonoBehaviour
    {
        [SerializeField] private Camera captureCamera = null;
        [SerializeField] private RawImage previewImage = null;
        [SerializeField] private RawImage flashImage = null;
        [SerializeField] private GameObject previewPanel = null;
        [SerializeField] private ExportToolCharacterLoader characterLoader = null;
        public Animator photoAnimator = null;

        private Texture2D capture = null;
        private IContentExporter contentExporter = null;

        private void Start()
        {
            contentExporter = ContentExporterCreator.GetContentExporter();
        }

        public void DownloadButtonClick()
        {
            // Each click allocates a new texture, destroyed by Save or by a discard.
            capture = Capture();
            previewImage.texture = capture;
            flashImage.texture = capture;

            Show();
            previewPanel.SetActive(true);
        }

        public void ConfirmDownloadButtonClick()
        {
            Save(capture, characterLoader.GetSelectedCharacterData().sheetData.name);
            previewPanel.SetActive(false);
        }

        public void DiscardButtonClick()
        {
            Destroy(capture);
            previewPanel.SetActive(false);
        }

        public Texture2D Capture()
        {
            // ReadPixels copies from RenderTexture.active, so the camera's target is made active
            // and rendered first. The camera must have a targetTexture, or the size reads below
            // throw.
            RenderTexture.active = captureCamera.targetTexture;
            captureCamera.Render();
            Texture2D texture = new Texture2D(captureCamera.targetTexture.width, captureCamera.targetTexture.height);
            texture.ReadPixels(new Rect(0, 0, captureCamera.targetTexture.width, captureCamera.targetTexture.height), 0, 0);
            // Apply uploads the read pixels so that the RawImages showing this texture display
            // them.
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Returns null for a null or empty array. The destination width is the first texture's
        /// width times the count, so three 256×512 textures give 768×512, and they are packed with
        /// zero padding.
        /// </summary>
        public Texture2D Pack(Texture2D[] textures)
        {
            if (textures == null || textures.Length == 0)
                return null;
                    
            var texture = new Texture2D(textures[0].width * textures.Length, textures[0].height);
            texture.PackTextures(textures, 0);
            return texture;
        }

        /// <summary>
        /// Encoding happens before Destroy because the bytes must be taken while the texture still
        /// exists. The caller's name gets ".png" appended.
        /// </summary>
        public void Save(Texture2D textureToSave, string fileName)
        {
            var bytes = textureToSave.EncodeToPNG();
            Destroy(textureToSave);

            contentExporter.ExportCharacterImage(bytes, fileName + ".png");
        }

        public void Show()
        {
            // The animator controller must define a "TakePhoto" trigger.
            photoAnimator.SetTrigger("TakePhoto");
        }
    }
}
