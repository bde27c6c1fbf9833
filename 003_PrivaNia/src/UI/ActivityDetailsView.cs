/*
 * Exposes setters for an activity detail panel; each method writes one string into one text field,
 * and no state is kept between calls. The teacher line is the only case with logic: both the label
 * and the name are hidden when no name is given. The four section titles and their descriptions
 * each have their own setter, so a caller fills a section with two calls.
 */
using UnityEngine;
using TMPro;

namespace PrivaNia.UI
{
    public class ActivityDetailsView : MonoBehaviour
    {
        /// <summary>
        /// Every setter uses its field without a null check, so each reference must be assigned in
        /// the inspector before that setter is called.
        /// </summary>
        [Header("Main Fields")]
        [SerializeField] private TMP_Text titleField = null;
        [SerializeField] private TMP_Text dueDateField = null;
        /// <summary>
        /// The label shown before the teacher's name; only the teacher setter toggles it.
        /// </summary>
        [SerializeField] private TMP_Text fromText = null;
        [SerializeField] private TMP_Text teacherNameField = null;
        [SerializeField] private TMP_Text activityTargetField = null;

        [Header("Other Fields")]
        [SerializeField] private TMP_Text missionFieldTitle = null;
        [SerializeField] private TMP_Text missionField = null;
        [SerializeField] private TMP_Text beforeStartFieldTitle = null;
        [SerializeField] private TMP_Text beforeStartField = null;
        [SerializeField] private TMP_Text rememberFieldTitle = null;
        [SerializeField] private TMP_Text rememberField = null;
        [SerializeField] private TMP_Text charactersDefinitionFieldTitle = null;
        [SerializeField] private TMP_Text charactersDefinitionField = null;

        public void SetActivityTitle(string title)
        {
            titleField.text = title;
        }

        public void SetDueDate(string date)
        {
            dueDateField.text = date;
        }

        /// <summary>
        /// A null, empty or all-whitespace name hides the label and the field together. A later
        /// non-blank name shows both again and sets the text, so a reused panel recovers from an
        /// earlier blank.
        /// </summary>
        public void SetTeacherName(string name)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
            {
                fromText.gameObject.SetActive(false);
                teacherNameField.gameObject.SetActive(false);
            }
            else
            {
                fromText.gameObject.SetActive(true);
                teacherNameField.gameObject.SetActive(true);
                teacherNameField.text = name;
            }
        }

        public void SetTarget(string target)
        {
            activityTargetField.text = target;
        }

        public void SetMissionTitle(string text)
        {
            missionFieldTitle.text = text;
        }

        public void SetMissionDescription(string text)
        {
            missionField.text = text;
        }

        public void SetBeforeStartTitle(string text)
        {
            beforeStartFieldTitle.text = text;
        }

        public void SetBeforeStartDescription(string text)
        {
            beforeStartField.text = text;
        }

        public void SetRememberTitle(string text)
        {
            rememberFieldTitle.text = text;
        }

        public void SetRememberDescription(string text)
        {
            rememberField.text = text;
        }

        public void SetCharactersDefinitionTitle(string text)
        {
            charactersDefinitionFieldTitle.text = text;
        }

        public void SetCharactersDefinitionDescription(string text)
        {
            charactersDefinitionField.text = text;
        }
    }
}
