/*
 * Tints a test image with each color the ColorSelector reports and, on a button press, gives the
 * selector a color array set in the inspector so it rebuilds its toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    public class ColorSelectorTest : MonoBehaviour
    {
        [SerializeField]
        private ColorSelector colorSelector = null;

        [SerializeField]
        private Image testImage = null;

        [SerializeField]
        private Color[] externalColors = null;

        [SerializeField]
        private Button loadExternalColorsButton = null;
        private void Start()
        {
            colorSelector.OnColorSelected += (color) => {
                testImage.color = color;
            };

            loadExternalColorsButton.onClick.AddListener(() =>
            {
                // The setter trims an array longer than the toggle list and logs a warning.
                colorSelector.StandardColors = externalColors;
            });
        }
    }
}
