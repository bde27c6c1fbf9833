/*
 * A popup for writing a story in stages, where each stage has an input field, a title, a
 * placeholder, a tab toggle, a tab modifier and a panel, all indexed by stage. Setup turns every
 * tab off and the edited stage on, and shows tabs up to the later of the edited stage and the last
 * completed stage. It makes only the edited field writable and forwards that field's text changes
 * through an event. The listener moves to the new field on each setup and is removed on destroy.
 * Word chips are added to the list through a separate call.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class MyStoryPopupView : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private TMP_InputField[] storyInputFields = new TMP_InputField[StoryData.StagesCount];
        [SerializeField] private TMP_Text[] storyStageTitleTexts = new TMP_Text[StoryData.StagesCount];
        [SerializeField] private TMP_Text[] storyPlaceholderTexts = new TMP_Text[StoryData.StagesCount];
        [SerializeField] private Transform wordListContainer = null;
        [SerializeField] private GameObject wordChipPrefab = null;

        [SerializeField] private Toggle[] stageTabToggles = new Toggle[StoryData.StagesCount];
        [SerializeField] private TabModifier[] tabModifiers = new TabModifier[StoryData.StagesCount];
        [SerializeField] private GameObject[] tabPanels = new GameObject[4];

        [Header("Other Data")]
        [SerializeField] private StagesInfoData stagesInfoData = null;

        /// <summary>
        /// -1 means no field holds the listener; any other value is the index of the field that
        /// holds it.
        /// </summary>
        private int stageBeingEditedIndex = -1;

        public event Action<string> OnStoryTextUpdated;

        /// <summary>
        /// Applies the character limit to every field and copies stage titles from the data asset
        /// by index, so the asset needs at least as many titles as there are title texts.
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < storyInputFields.Length; i++)
                InputFieldLimitUtility.LimitCharactersInInputField(storyInputFields[i]);

            for(int i = 0; i < storyStageTitleTexts.Length; i++)
                storyStageTitleTexts[i].text = stagesInfoData.stageTitles[i];
        }

        private void OnDestroy()
        {
            // Only the last edited field holds the listener, since each setup removes the earlier one.
            if(stageBeingEditedIndex != -1)
                storyInputFields[stageBeingEditedIndex].onValueChanged.RemoveListener(OnUpdateStoryText);
        }

        private void OnUpdateStoryText(string text)
        {
            OnStoryTextUpdated?.Invoke(text);
        }

        public void SetUpTextsFields(string[] storyTexts, int stageBeingEditedIndex, int lastCompletedStageIndex)
        {
            // An array of the wrong length logs an error and leaves the tabs, fields and listener
            // unchanged.
            if (storyTexts.Length != StoryData.StagesCount)
            {
                Debug.LogError($"The array of texts must have a length of {StoryData.StagesCount}.", gameObject);
                return;
            }

            // The old field is detached before the index is replaced, so edits to the previous
            // stage no longer raise the event.
            if (this.stageBeingEditedIndex != -1)
                storyInputFields[this.stageBeingEditedIndex].onValueChanged.RemoveListener(OnUpdateStoryText);
            this.stageBeingEditedIndex = stageBeingEditedIndex;

            //Toggles Availability and On
            foreach (Toggle toggle in stageTabToggles)
            {
                toggle.SetIsOnWithoutNotify(false);
            }
            stageTabToggles[stageBeingEditedIndex].SetIsOnWithoutNotify(true);

            //Tab Modifier
            foreach (var tab in tabModifiers)
            {
                tab.TurnOff();
            }
            tabModifiers[stageBeingEditedIndex].TurnOn();

            //Tabs Panels
            foreach (var panel in tabPanels)
            {
                panel.SetActive(false);
            }
            tabPanels[stageBeingEditedIndex].SetActive(true);

            //Fields:

            for(int i = 0; i < storyInputFields.Length; i++)
            {
                // Example: editing stage 1 with stage 2 last completed makes tabs 0 to 2 visible,
                // field 1 writable and fields 0 and 2 read-only; later tabs are hidden and their
                // fields keep their old content.
                bool available = i <= Mathf.Max(stageBeingEditedIndex, lastCompletedStageIndex);

                stageTabToggles[i].gameObject.SetActive(available);
                
                if (available)
                {
                    bool isEditing = i == stageBeingEditedIndex;

                    storyInputFields[i].readOnly = !isEditing;
                    // The text is set before the listener is added, so filling the edited field
                    // raises no event.
                    storyInputFields[i].text = storyTexts[i];

                    if (isEditing)
                    {
                        storyInputFields[i].onValueChanged.AddListener(OnUpdateStoryText);
                    }
                }
            }
        }

        public void AddWordToList(string word)
        {
            // Each call adds a new chip; existing chips are never cleared here.
            GameObject chip = Instantiate(wordChipPrefab, wordListContainer);
            var chipText = chip.GetComponentInChildren<TMP_Text>(true);
            chipText.SetText(word);
        }

        public void SetStoryPlaceholderText (string text, int stageIndex)
        {
            // Out-of-range stage indexes are ignored, not reported.
            if (stageIndex < 0 || stageIndex >= storyPlaceholderTexts.Length)
                return;

            storyPlaceholderTexts[stageIndex].text = text;
        }
    }
}
