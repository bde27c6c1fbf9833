/*
 * Drives a pop-up that lists a fixed set of character slots and an expression picker. Each slot
 * raises events carrying itself; the pop-up turns that slot into its index in characterSlots and
 * re-raises an index-based event for outside listeners. Callers fill the slots with
 * SetCharactersData, whose array length must match the slot count, and open the pop-up with Show.
 * Choosing a slot's change-expression action opens the picker for that slot, and expression
 * buttons then report the slot and expression index until Show closes the picker again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class AddCharacterPopUp : MonoBehaviour
    {
        [Header("Panels")]
        [SerializeField]
        private GameObject popUpPanel = null;

        [SerializeField]
        private GameObject expressionsPanel = null;

        [Header("UI References")]
        [SerializeField]
        private AddCharacterPopUpSlot[] characterSlots = null;

        [SerializeField]
        private Button[] expressionButtons = new Button[(int)CharacterExpression.COUNT];

        [SerializeField]
        private Outline[] expressionButtonsOutlines = new Outline[(int)CharacterExpression.COUNT];

        [SerializeField]
        private GameObject[] expressionPanelArrows = null;

        [SerializeField]
        private Button dismissButton = null;

        /// <summary>
        /// -1 means no picker is open, and OnSelectExpression ignores button clicks while it is -1.
        /// </summary>
        private int characterToChangeExpressionIndex = -1;
        /// <summary>
        /// Expression index whose outline is currently lit; it is set from the slot when the picker
        /// opens.
        /// </summary>
        private int selectedExpressionIndex = -1;

        /// <summary>
        /// Every event below carries the sending slot's index in characterSlots, or -1 if
        /// Array.IndexOf cannot find it; OnExpressionSelected carries the slot index first and then
        /// the expression index.
        /// </summary>
        public event Action<int> OnAddCharacterSelected;
        public event Action<int> OnCharacterFaceSelected;
        public event Action<int> OnEditCharacterSelected;
        public event Action<int> OnRemoveCharacterSelected;
        public event Action<int, bool> OnToggleCharacterVisibilitySelected;
        public event Action<int> OnChangeExpressionSelected;
        public event Action<int, int> OnExpressionSelected;

        /// <summary>
        /// Subscribes to every slot and every expression button; OnDestroy removes the same
        /// handlers.
        /// </summary>
        private void Awake()
        {
            dismissButton.onClick.AddListener(Hide);

            for (int i = 0; i < characterSlots.Length; i++)
            {
                characterSlots[i].OnAddCharacterSelected += OnSelectAddCharacter;
                characterSlots[i].OnCharacterFaceSelected += OnSelectCharacterFace;
                characterSlots[i].OnEditCharacterSelected += OnSelectEditCharacter;
                characterSlots[i].OnRemoveCharacterSelected += OnSelectRemoveCharacter;
                characterSlots[i].OnVisibilityToggled += OnToggleCharacterVisibility;
                characterSlots[i].OnChangeExpressionSelected += OnSelectChangeExpression;
            }

            for (int i = 0; i < expressionButtons.Length; i++)
            {
                // The per-iteration copy is required because the lambda would otherwise capture
                // the shared loop variable, and every button would report the final value of i.
                int expressionIndex = i;
                expressionButtons[i].onClick.AddListener(() => OnSelectExpression(expressionIndex));
            }
        }

        private void OnDestroy()
        {
            dismissButton.onClick.RemoveListener(Hide);

            for (int i = 0; i < characterSlots.Length; i++)
            {
                characterSlots[i].OnAddCharacterSelected -= OnSelectAddCharacter;
                characterSlots[i].OnCharacterFaceSelected -= OnSelectCharacterFace;
                characterSlots[i].OnEditCharacterSelected -= OnSelectEditCharacter;
                characterSlots[i].OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
                characterSlots[i].OnVisibilityToggled -= OnToggleCharacterVisibility;
                characterSlots[i].OnChangeExpressionSelected -= OnSelectChangeExpression;
            }

            for (int i = 0; i < expressionButtons.Length; i++)
            {
                // The click handlers are anonymous lambdas with no kept reference, so they can
                // only be removed by clearing all listeners.
                expressionButtons[i].onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Keeps at least one character: when exactly one slot holds a character its remove button
        /// is disabled, otherwise every filled slot's remove button is enabled. Empty slots are not
        /// touched, and with no filled slots nothing changes. Example: with slots 0 and 2 filled
        /// both are removable; once slot 2 is emptied, only slot 0 is left and it becomes
        /// non-removable.
        /// </summary>
        private void UpdateSlotsRemovalAvailability()
        {
            var characterSlotsWithCharacters = Array.FindAll(characterSlots, (slot) => slot.HasCharacter);
            if (characterSlotsWithCharacters != null)
            {
                if (characterSlotsWithCharacters.Length == 1)
                {
                    characterSlotsWithCharacters[0].SetRemoveAvailability(false);
                }
                else
                {
                    for (int i = 0; i < characterSlotsWithCharacters.Length; i++)
                    {
                        characterSlotsWithCharacters[i].SetRemoveAvailability(true);
                    }
                }
            }
        }

        /// <summary>
        /// slotIndex must lie inside characterSlots; the slot's stored expression becomes the
        /// preselected one. Example: a slot holding expression value 3 lights outline 3 and the
        /// arrow for that slot.
        /// </summary>
        private void ShowExpressionsPopUp(int slotIndex)
        {
            characterToChangeExpressionIndex = slotIndex;

            selectedExpressionIndex = (int)characterSlots[characterToChangeExpressionIndex].CharacterExpression;

            for (int i = 0; i < expressionPanelArrows.Length; i++)
            {
                expressionPanelArrows[i].SetActive(i == characterToChangeExpressionIndex);
            }

            for (int i = 0; i < expressionButtonsOutlines.Length; i++)
            {
                expressionButtonsOutlines[i].enabled = i == selectedExpressionIndex;
            }

            expressionsPanel.SetActive(true);
        }

        private void HideExpressionsPopUp()
        {
            characterToChangeExpressionIndex = -1;
            expressionsPanel.SetActive(false);
        }

        /// <summary>
        /// This handler and the three after it only translate the sending slot into its array index
        /// before forwarding it.
        /// </summary>
        private void OnSelectAddCharacter(AddCharacterPopUpSlot slot)
        {
            int slotIndex = Array.IndexOf(characterSlots, slot);
            OnAddCharacterSelected?.Invoke(slotIndex);
        }

        private void OnSelectCharacterFace(AddCharacterPopUpSlot slot)
        {
            int slotIndex = Array.IndexOf(characterSlots, slot);
            OnCharacterFaceSelected?.Invoke(slotIndex);
        }

        private void OnSelectEditCharacter(AddCharacterPopUpSlot slot)
        {
            int slotIndex = Array.IndexOf(characterSlots, slot);
            OnEditCharacterSelected?.Invoke(slotIndex);
        }

        private void OnSelectRemoveCharacter(AddCharacterPopUpSlot slot)
        {
            int slotIndex = Array.IndexOf(characterSlots, slot);
            OnRemoveCharacterSelected?.Invoke(slotIndex);
        }

        private void OnToggleCharacterVisibility(AddCharacterPopUpSlot slot, bool isOn)
        {
            int slotIndex = Array.IndexOf(characterSlots, slot);
            OnToggleCharacterVisibilitySelected?.Invoke(slotIndex, isOn);
        }

        /// <summary>
        /// The picker is opened before the event is raised, so listeners already see the picker set
        /// to this slot.
        /// </summary>
        private void OnSelectChangeExpression(AddCharacterPopUpSlot slot)
        {
            int slotIndex = Array.IndexOf(characterSlots, slot);
            ShowExpressionsPopUp(slotIndex);

            OnChangeExpressionSelected?.Invoke(slotIndex);
        }

        /// <summary>
        /// Clicking the expression that is already selected does nothing and raises no event.
        /// Example: with 2 selected, clicking 4 turns outline 2 off and outline 4 on, then raises
        /// OnExpressionSelected(slot, 4).
        /// </summary>
        private void OnSelectExpression(int expressionIndex)
        {
            if (characterToChangeExpressionIndex == -1)
            {
                return;
            }

            if (selectedExpressionIndex != expressionIndex)
            {
                expressionButtonsOutlines[selectedExpressionIndex].enabled = false;
                selectedExpressionIndex = expressionIndex;
                expressionButtonsOutlines[selectedExpressionIndex].enabled = true;

                OnExpressionSelected?.Invoke(characterToChangeExpressionIndex, expressionIndex);
            }
        }

        /// <summary>
        /// Fills each slot from the entry at the same index, and null entries empty their slot.
        /// stageIndex picks which stage's expression and hidden flag are shown, so it must be valid
        /// for the Expressions and IsHidden of each non-null entry. On a null array or a length
        /// mismatch it logs an error and leaves every slot unchanged.
        /// </summary>
        public void SetCharactersData(CharacterData[] charactersData, int stageIndex)
        {
            if (charactersData == null)
            {
                Debug.LogError("Character data is null.", gameObject);
                return;
            }

            if (charactersData.Length != characterSlots.Length)
            {
                Debug.LogError("The size of the characters has to be equal to the number of slots.", gameObject);
                return;
            }

            for (int i = 0; i < characterSlots.Length; i++)
            {
                if (charactersData[i] != null)
                {
                    string characterName = charactersData[i].sheetData.name;
                    Sprite thumbnailSprite = charactersData[i].thumbnailSprite;
                    // Abstract bodies get None, since they have no expression for the stage.
                    CharacterExpression characterExpression = charactersData[i].bodyType != BodyType.Abstract ?
                                                              charactersData[i].Expressions[stageIndex] :
                                                              CharacterExpression.None;
                    // A hidden character switches the slot's toggle off, but a visible one does
                    // not switch it back on.
                    bool isVisible = !charactersData[i].IsHidden[stageIndex];

                    characterSlots[i].SetCharacterData(characterName, thumbnailSprite, characterExpression, isVisible);
                }
                else
                {
                    characterSlots[i].SetAsEmpty();
                }
            }

            // Runs after all slots are set, because the rule depends on how many slots are filled
            // in total.
            UpdateSlotsRemovalAvailability();
        }

        /// <summary>
        /// Out-of-range indexes are only logged. Afterwards removal availability is recomputed,
        /// which can disable the remove button of the last remaining character.
        /// </summary>
        public void RemoveCharacterFromSlot(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= characterSlots.Length)
            {
                Debug.Log($"Cannot remove a character slot with an index of {slotIndex}.", gameObject);
                return;
            }

            characterSlots[slotIndex].SetAsEmpty();
            UpdateSlotsRemovalAvailability();
        }

        /// <summary>
        /// TurnOffVisibility leaves empty slots and slots that are already off as they are.
        /// </summary>
        public void HideAllCharacters()
        {
            for (int i = 0; i < characterSlots.Length; i++)
            {
                characterSlots[i].TurnOffVisibility();
            }
        }

        /// <summary>
        /// Closing the picker on every open clears characterToChangeExpressionIndex, so expression
        /// clicks are ignored until a slot asks for the picker again.
        /// </summary>
        public void Show()
        {
            popUpPanel.SetActive(true);
            HideExpressionsPopUp();
        }

        /// <summary>
        /// Only the main panel is hidden; the picker's state is reset on the next Show.
        /// </summary>
        public void Hide()
        {
            popUpPanel.SetActive(false);
        }
    }
}
