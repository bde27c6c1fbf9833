/*
 * Fills an ErrorData object with an inspector sprite and the texts of three input fields, then
 * opens the Error scene on top of the current one to show it.
 */
using PrivaNia.Presentation;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class ErrorDataTest : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Shared object this test writes into; its fields are overwritten on each call.
        /// </summary>
        [SerializeField]
        private ErrorData errorData = null;

        [SerializeField]
        private Sprite errorSprite = null;

        [SerializeField]
        private InputField testErrorTitleField = null;

        [SerializeField]
        private InputField testErrorDescriptionField = null;

        [SerializeField]
        private InputField testErrorButtonTextField = null;

        #endregion


        #region Methods

        public void LoadTestError()
        {
            errorData.image = errorSprite;
            errorData.title = testErrorTitleField.text;
            errorData.description = testErrorDescriptionField.text;
            errorData.positiveButtonText = testErrorButtonTextField.text;
            // The positive button unloads just the additive Error scene, leaving the scene beneath
            // it loaded.
            errorData.positiveButtonAction = () => SceneManager.UnloadSceneAsync("Error");

            // Loads an error
            SceneManager.LoadScene("Error", LoadSceneMode.Additive);
        }

        #endregion
    }
}
