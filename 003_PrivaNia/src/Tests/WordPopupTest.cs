using UnityEngine;

using PrivaNia.ImmersiveStage;

namespace PrivaNia.Tests
{
    public class WordPopupTest : MonoBehaviour
    {

        [SerializeField]
        private WordPopupController wordPopupController = null;

        [SerializeField]
        private Transform sampleWordsParent = null;

        #region Methods

        /// <summary>
        /// Word positions are loaded once, before any ShowAt call.
        /// </summary>
        private void Start()
        {
            // Preload the words to show in the popup
            wordPopupController.SetWordPositions(sampleWordsParent);
        }
        private void Update()
        {
            // Shows the popup at the mouse position when space is pressed
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Without a z component the screen point sits at the main camera's near plane.
                Vector3 realWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // z is zeroed so the popup sits on the 2D plane at the cursor.
                Vector3 realWorldPos2D = new Vector3(realWorldPos.x, realWorldPos.y, 0);

                wordPopupController.ShowAt("Example", realWorldPos2D);
            }
        }
        #endregion
    }
}
