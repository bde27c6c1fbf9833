/*
 * Animates the text component on the same object by recoloring one visible character per step.
 * Each step writes the current color into that character's four vertices and pushes only the
 * vertex colors to the mesh. The walk moves to the next color in the list each time it wraps past
 * the last character. The coroutine is started on every enable.
 */
using System.Collections;
using UnityEngine;
using TMPro;

namespace PrivaNia.UI
{
    public class LoadingTextEffect : MonoBehaviour
    {
        [SerializeField] private Color[] colors = null;
        [SerializeField] private float speed = 0f;

        private TMP_Text m_TextComponent;
        private int colorIndex = 0;
        private Coroutine vertexColorsRoutine;

        private void Awake()
        {
            m_TextComponent = GetComponent<TMP_Text>();
        }

        private void OnEnable()
        {
            // The character position restarts at zero on each enable, while the color index field
            // carries over from earlier runs.
            StartCoroutine(AnimateVertexColors());
        }

        private IEnumerator AnimateVertexColors()
        {
            m_TextComponent.ForceMeshUpdate();
            var textInfo = m_TextComponent.textInfo;

            int currentCharacter = 0;

            Color32 c0 = m_TextComponent.color;

            while (true)
            {
                int characterCount = textInfo.characterCount;

                // While there are no characters, the coroutine checks again every quarter second
                // until text appears.
                if (characterCount == 0)
                {
                    yield return new WaitForSeconds(0.25f);
                    continue;
                }

                // An empty or missing color list leaves the text unchanged and checks again each
                // frame.
                if (colors == null || colors.Length == 0)
                {
                    yield return null;
                    continue;
                }


                c0 = colors[colorIndex];

                // If the text got shorter, the stored index wraps into the new count before it is
                // used.
                currentCharacter %= characterCount;

                int materialIndex = textInfo.characterInfo[currentCharacter].materialReferenceIndex;
                Color32[] newVertexColors = textInfo.meshInfo[materialIndex].colors32;

                int vertexIndex = textInfo.characterInfo[currentCharacter].vertexIndex;

                if (textInfo.characterInfo[currentCharacter].isVisible)
                {
                    // Each character quad has four vertices starting at vertexIndex; invisible
                    // characters such as spaces are skipped but still take a step.
                    newVertexColors[vertexIndex + 0] = c0;
                    newVertexColors[vertexIndex + 1] = c0;
                    newVertexColors[vertexIndex + 2] = c0;
                    newVertexColors[vertexIndex + 3] = c0;

                    m_TextComponent.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
                }

                // Example with 5 characters and 2 colors: after character 4 is painted, the color
                // index goes to 1 and the next pass paints in the second color; after that pass
                // the index wraps back to 0.
                if (currentCharacter + 1 == characterCount)
                {
                    colorIndex++;

                    if (colorIndex >= colors.Length)
                    {
                        colorIndex = 0;
                    }
                }

                currentCharacter = (currentCharacter + 1) % characterCount;


                yield return new WaitForSeconds(speed);

            }
        }
    }
}
