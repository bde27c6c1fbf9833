/*
 * Shows a text label whose alpha can be stepped down or up, so it can be faded out and in.
 */
using TMPro;
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    public class WordPopup : MonoBehaviour
    {

        [SerializeField]
        private TMP_Text textMesh;

        public void SetText(string text)
        {
            textMesh.text = text;
        }

        /// <summary>
        /// Lowers alpha by step, stops at 0, and keeps the RGB values.
        /// </summary>
        public void SubstractAlpha(float step)
        {
            if(textMesh.color.a - step < 0)
            {
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0);
            }
            else textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, textMesh.color.a - step);
        }

        /// <summary>
        /// Raises alpha by step and stops at 1.
        /// </summary>
        public void AddAlpha(float step)
        {
            if (textMesh.color.a + step > 1)
            {
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1);
            }
            else textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, textMesh.color.a + step);
        }

        public void MakeTransparent()
        {
            // Alpha 0 hides the text but keeps its content and colour.
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0);
        }
    }
}
