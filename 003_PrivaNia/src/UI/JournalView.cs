/*
 * Shows and hides the story and difficulty sections, and copies values into and out of its step
 * toggles and difficulty input fields by index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class JournalView : MonoBehaviour
    {
        [SerializeField] private GameObject storySection = null;
        [SerializeField] private GameObject difficultySection = null;

        [SerializeField] private Toggle[] stepsToggles = null;
        [SerializeField] private TMP_InputField[] difficultyExperienceInputFields = null;

        public void ToggleStoryStructureSection(bool isOn)
        {
            storySection.SetActive(isOn);
        }

        public void ToggleDifficultySection(bool isOn)
        {
            difficultySection.SetActive(isOn);
        }

        /// <summary>
        /// Copies as many values as both arrays hold. With 5 values and 3 toggles, values 3 and 4
        /// are dropped; with 2 values, toggles 2 and above keep their current state.
        /// </summary>
        public void SetToggles(bool[] togglesOn)
        {
            for(int i = 0; i < togglesOn.Length; i++)
            {
                if (i == stepsToggles.Length) return;

                stepsToggles[i].isOn = togglesOn[i];
            }
        }

        /// <summary>
        /// Follows the same length rule as SetToggles, applied to the input field texts.
        /// </summary>
        public void SetInputFields(string[] texts)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (i == difficultyExperienceInputFields.Length) return;

                difficultyExperienceInputFields[i].text = texts[i];
            }
        }
        
        /// <summary>
        /// Returns the serialized array itself, so callers read or change the toggles directly.
        /// </summary>
        public Toggle[] GetToggles()
        {
            return this.stepsToggles;
        }

        public TMP_InputField[] GetInputFields()
        {
            return this.difficultyExperienceInputFields;
        }
    }
}
