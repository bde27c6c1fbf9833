/*
 * Test harness for MyStoryPopupView: one button adds the input field's text as a word to the
 * popup's list, and another builds twenty numbered placeholder phrases.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.UI;

namespace PrivaNia.Tests
{
    public class MyStoryPopupViewTest : MonoBehaviour
    {
        [SerializeField]
        private InputField inputField = null;

        [SerializeField]
        private Button addWordButton = null;

        [SerializeField]
        private Button addHelpPhraseButton = null;

        [SerializeField]
        private MyStoryPopupView myStoryPopupView = null;

        private void Start()
        {
            addWordButton.onClick.AddListener(AddWord);
            addHelpPhraseButton.onClick.AddListener(AddHelpPhrases);
        }

        /// <summary>
        /// Removes the same method-group listeners added in Start, so the buttons keep no callbacks
        /// into this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            addWordButton.onClick?.RemoveListener(AddWord);
            addHelpPhraseButton.onClick?.RemoveListener(AddHelpPhrases);
        }

        /// <summary>
        /// Agrega una palabra a la lista de palabras del popup my story
        /// </summary>
        private void AddWord()
        {
            // Unity's null check on inputField also catches a destroyed field; empty text is
            // ignored, so no blank words are added.
            if (inputField && !string.IsNullOrEmpty(inputField.text))
            {
                myStoryPopupView.AddWordToList(inputField.text);

                // Clearing the field after adding means pressing the button again without typing
                // adds nothing.
                inputField.text = "";
            }
        }

        /// <summary>
        /// Genera frases de ayuda con texto ficticio
        /// </summary>
        private void AddHelpPhrases()
        {
            string[] phrases = new string[20];

            for (int i = 0; i < phrases.Length; i++)
            {
                phrases[i] = $"Frase de prueba {i}";
            }
        }
    }
}
