/*
 * On Awake, writes Application.version into a TextMeshProUGUI on the same GameObject; no attribute
 * requires that component, so it must be added by hand.
 */
using TMPro;
using UnityEngine;

namespace PrivaNia
{
    public class Version : MonoBehaviour
    {
        #region Variables

        private TextMeshProUGUI versionTextField;

        #endregion

        #region MonoBehaviour Callbacks

        private void Awake()
        {
            // Get the text component
            versionTextField = GetComponent<TextMeshProUGUI>();

            // Write the game version
            versionTextField.text = Application.version;
        }

        #endregion
    }
}
