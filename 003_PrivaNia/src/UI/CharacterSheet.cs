/*
 * Edits a character's sheet through five input fields and leaves the caller's data untouched until
 * SaveChanges. SetCharacterData stores the caller's object and makes a working copy. Each field's
 * value-changed handler writes into that copy and reports through OnFieldChanged whether the copy
 * is sufficiently complete. SaveChanges copies the five text values back into the stored object,
 * and finishing an edit of the name field raises OnNameUpdated with the typed name.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class CharacterSheet : MonoBehaviour
    {
        [Header("Input Fields")]
        [SerializeField]
        private TMP_InputField nameField = null;
        [SerializeField]
        private TMP_InputField ageField = null;
        [SerializeField]
        private TMP_InputField likesField = null;
        [SerializeField]
        private TMP_InputField dislikesField = null;
        [SerializeField]
        private TMP_InputField otherFeaturesField = null;

        [Header("Preview Images")]
        [SerializeField]
        private Image preview = null;

        /// <summary>
        /// Working copy that the input handlers write to; it is null when no sheet is loaded, which
        /// makes every handler return early.
        /// </summary>
        public CharacterSheetData EditingSheetData { get; private set; }

        /// <summary>
        /// The caller's instance, which SaveChanges mutates in place.
        /// </summary>
        private CharacterSheetData originalSheetData;

        public event Action<bool> OnFieldChanged;
        public event Action<string> OnNameUpdated;

        private void Start()
        {
            nameField.onValueChanged.AddListener(OnUpdateName);
            nameField.onEndEdit.AddListener(OnFinishEditingName);

            ageField.onValueChanged.AddListener(OnUpdateAge);

            likesField.onValueChanged.AddListener(OnUpdateLikesDescription);

            dislikesField.onValueChanged.AddListener(OnUpdateDislikesDescription);

            otherFeaturesField.onValueChanged.AddListener(OnUpdateOtherFeaturesDescription);

            SetupInputfieldLimitations();
        }

        private void OnDestroy()
        {
            nameField.onValueChanged.RemoveListener(OnUpdateName);
            nameField.onEndEdit.RemoveListener(OnFinishEditingName);

            ageField.onValueChanged.RemoveListener(OnUpdateAge);

            likesField.onValueChanged.RemoveListener(OnUpdateLikesDescription);

            dislikesField.onValueChanged.RemoveListener(OnUpdateDislikesDescription);

            otherFeaturesField.onValueChanged.RemoveListener(OnUpdateOtherFeaturesDescription);
        }

        private void SetupInputfieldLimitations()
        {
            InputFieldLimitUtility.LimitCharactersInInputField(nameField);

            InputFieldLimitUtility.LimitCharactersInInputField(ageField);

            InputFieldLimitUtility.LimitCharactersInInputField(likesField);

            InputFieldLimitUtility.LimitCharactersInInputField(dislikesField);

            InputFieldLimitUtility.LimitCharactersInInputField(otherFeaturesField);
        }

        private void OnUpdateName(string input)
        {
            if (EditingSheetData == null)
            {
                return;
            }

            EditingSheetData.name = input;
            OnFieldChange();
        }

        private void OnUpdateAge(string input)
        {
            if (EditingSheetData == null)
            {
                return;
            }

            EditingSheetData.age = input;
            OnFieldChange();
        }

        private void OnUpdateLikesDescription(string input)
        {
            if (EditingSheetData == null)
            {
                return;
            }

            EditingSheetData.likesDescription = input;
            OnFieldChange();
        }

        private void OnUpdateDislikesDescription(string input)
        {
            if (EditingSheetData == null)
            {
                return;
            }

            EditingSheetData.dislikesDescription = input;
            OnFieldChange();
        }

        private void OnUpdateOtherFeaturesDescription(string input)
        {
            if (EditingSheetData == null)
            {
                return;
            }

            EditingSheetData.otherFeaturesDescription = input;
            OnFieldChange();
        }

        /// <summary>
        /// Fires when editing ends, even if no sheet is loaded, and passes the field's current
        /// text.
        /// </summary>
        private void OnFinishEditingName(string newName)
        {
            OnNameUpdated?.Invoke(newName);
        }

        /// <summary>
        /// Every field change reports the completeness of the whole copy, not only of the field
        /// that was edited.
        /// </summary>
        private void OnFieldChange()
        {
            OnFieldChanged?.Invoke(IsSufficientlyComplete());
        }

        /// <summary>
        /// The copy is assigned before the field texts are set. Setting TMP_InputField.text raises
        /// onValueChanged, so the handlers write the same values into the new copy and fire
        /// OnFieldChanged instead of touching an earlier sheet. With null data the fields are
        /// cleared, and because EditingSheetData is then null the handlers ignore those changes.
        /// </summary>
        public void SetCharacterData(CharacterSheetData characterSheetData, Sprite sprite = null)
        {
            originalSheetData = characterSheetData;

            EditingSheetData = originalSheetData == null ? null : new CharacterSheetData
            {
                name = originalSheetData.name,
                age = originalSheetData.age,
                likesDescription = originalSheetData.likesDescription,
                dislikesDescription = originalSheetData.dislikesDescription,
                otherFeaturesDescription = originalSheetData.otherFeaturesDescription
            };

            if (characterSheetData != null)
            {
                // For a non-null sheet, a null sprite leaves the previous preview in place; a null
                // sheet clears it.
                if (sprite != null)
                {
                    preview.sprite = sprite;
                }

                nameField.text = characterSheetData.name;

                ageField.text = characterSheetData.age;

                likesField.text = characterSheetData.likesDescription;

                dislikesField.text = characterSheetData.dislikesDescription;

                otherFeaturesField.text = characterSheetData.otherFeaturesDescription;
            }
            else
            {
                preview.sprite = null;
                nameField.text = string.Empty;
                ageField.text = string.Empty;
                likesField.text = string.Empty;
                dislikesField.text = string.Empty;
                otherFeaturesField.text = string.Empty;
            }
        }

        /// <summary>
        /// Requires that SetCharacterData was last called with non-null data. Only these five
        /// values are copied, and the object that was passed to SetCharacterData is updated in
        /// place.
        /// </summary>
        public void SaveChanges()
        {
            originalSheetData.name = EditingSheetData.name;
            originalSheetData.age = EditingSheetData.age;
            originalSheetData.likesDescription = EditingSheetData.likesDescription;
            originalSheetData.dislikesDescription = EditingSheetData.dislikesDescription;
            originalSheetData.otherFeaturesDescription = EditingSheetData.otherFeaturesDescription;
        }

        /// <summary>
        /// Returns false when no sheet is loaded; otherwise it delegates to the copy's own check.
        /// </summary>
        public bool IsSufficientlyComplete()
        {
            return EditingSheetData != null && EditingSheetData.IsSufficientlyComplete();
        }
    }
}
