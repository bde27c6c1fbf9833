/*
 * Keeps at most one of the child category buttons selected, like a radio group, and reports the
 * selected button's index to listeners. Awake collects the buttons in hierarchy order, which fixes
 * their indices. Start gives each button the shared colors and subscribes to its selection event,
 * and it selects the first button when forceSelected is on and nothing was chosen yet. Clicks and
 * ChangeSelection both go through SetSelectedButton, which clears the previous button before
 * marking the new one.
 */
using UnityEngine;
using System;

namespace PrivaNia
{
    public class CategoryButtonGroup : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private CategoryButtonColors buttonColors = default;
        [SerializeField] private bool forceSelected = true;

        private CategoryButton[] categoryButtons;
        private CategoryButton selectedButton;

        public event Action<int> OnSelectionChanged;

        private void Awake()
        {
            categoryButtons = GetComponentsInChildren<CategoryButton>();
        }

        private void Start()
        {
            for (int i = 0; i < categoryButtons.Length; i++)
            {
                categoryButtons[i].Colors = buttonColors;
                categoryButtons[i].OnSelected += OnChangeSelection;
                // This is true only when ChangeSelection ran between Awake and Start; otherwise
                // every button starts unselected.
                categoryButtons[i].SetSelected(categoryButtons[i] == selectedButton);
            }

            if (forceSelected && selectedButton == null)
                OnChangeSelection(categoryButtons[0]);
        }

        private void OnDestroy()
        {
            for (int i = 0; i < categoryButtons.Length; i++)
                categoryButtons[i].OnSelected -= OnChangeSelection;
        }

        private void SetSelectedButton(CategoryButton newButton)
        {
            selectedButton?.SetSelected(false);
            selectedButton = newButton;
            selectedButton.SetSelected(true);
        }

        private void OnChangeSelection(CategoryButton newButton)
        {
            SetSelectedButton(newButton);
            OnSelectionChanged?.Invoke(Array.IndexOf(categoryButtons, newButton));
        }

        /// <summary>
        /// With throwEvent false the visuals change without raising OnSelectionChanged. An index
        /// outside 0..Length-1 only logs a warning and changes nothing.
        /// </summary>
        public void ChangeSelection(int index, bool throwEvent = true)
        {
            if (index < 0 || index >= categoryButtons.Length)
                Debug.LogWarning("Incorrect index provided for the button group.", this.gameObject);
            else if (throwEvent)
                OnChangeSelection(categoryButtons[index]);
            else
                SetSelectedButton(categoryButtons[index]);
        }
    }
}
