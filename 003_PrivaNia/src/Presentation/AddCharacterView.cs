/*
 * Unity view for the character slot screen. Each StoryCharacterElement raises add, edit and remove
 * events with itself, and the view turns that element into its index in the serialized array
 * before forwarding the index to the presenter. The presenter is built from the story edition and
 * story characters data, and on finalize its Output is written back into the characters data when
 * set. Confirmations and errors are not displayed here: their data objects are raised through
 * events for a listener to show, with the accept action stored on the confirmation data first.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using PrivaNia.DataHandling;
using PrivaNia.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;

namespace PrivaNia.Presentation
{
    public class AddCharacterView : View<AddCharacterPresenter, AddCharacterScreen, AddCharacterEndMessage>, IThrowErrorView, IThrowConfirmationView
    {
        [Header("Add Character")]
        [SerializeField] StoryCharacterElement[] storyCharacterElements = null;
        [SerializeField] Button continueButton = null;
        [SerializeField] Button returnButton = null;
        
        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StoryCharactersData storyCharactersData = null;
        
        [Header("Confirmation Data")]
        [SerializeField] ConfirmationData returnConfirmation = null;
        [SerializeField] ConfirmationData removeCharacterConfirmation = null;
        
        [Header("Error Data")]
        [SerializeField] ErrorData deleteCharacterError = null;
        
        public event Action<int> OnAddCharacterSelected;
        public event Action<int> OnEditCharacterSelected;
        public event Action<int> OnRemoveCharacterSelected;

        public event Action OnContinued;
        public event Action OnReturnedSelected;
        public event Action<ErrorData, string[]> OnErrorThrown;
        public event Action<ConfirmationData> OnConfirmationThrown;

        protected override void OnInitialize()
        {
            // The presenter constructor already calls LoadAddedCharacters and
            // SetContinueButtonInteractable, so the serialized elements and buttons must be
            // assigned by this point.
            presenter = new AddCharacterPresenter(this, storyEditionData.data, storyCharactersData.data);
        }

        protected override void OnFinalize()
        {
            // A null Output leaves the stored characters data unchanged.
            if(presenter.Output != null) storyCharactersData.data = presenter.Output;
        }

        protected override void OnStart()
        {
            continueButton.onClick.AddListener(OnContinue);
            returnButton.onClick.AddListener(OnSelectReturn);

            AddStoryCharacterElementsListeners();
        }

        protected override void OnDestruction()
        {
            continueButton.onClick.RemoveListener(OnContinue);
            returnButton.onClick.RemoveListener(OnSelectReturn);

            RemoveStoryCharacterElementsListeners();
        }

        /// <summary>
        /// Every element gets the same three handlers; the element passed as the argument is what
        /// tells the slots apart.
        /// </summary>
        void AddStoryCharacterElementsListeners()
        {
            for (int i = 0; i < storyCharacterElements.Length; i++)
            {
                storyCharacterElements[i].OnAddCharacterSelected += OnSelectAddCharacter;
                storyCharacterElements[i].OnEditCharacterSelected += OnSelectEditCharacter;
                storyCharacterElements[i].OnRemoveCharacterSelected += OnSelectRemoveCharacter;
            }
        }

        void RemoveStoryCharacterElementsListeners()
        {
            for (int i = 0; i < storyCharacterElements.Length; i++)
            {
                storyCharacterElements[i].OnAddCharacterSelected -= OnSelectAddCharacter;
                storyCharacterElements[i].OnEditCharacterSelected -= OnSelectEditCharacter;
                storyCharacterElements[i].OnRemoveCharacterSelected -= OnSelectRemoveCharacter;
            }
        }

        private void OnContinue()
        {
            OnContinued?.Invoke();
        }

        void OnSelectReturn()
        {
            OnReturnedSelected?.Invoke();
        }

        private void OnSelectAddCharacter(StoryCharacterElement selectedElement)
        {
            // Array.IndexOf yields the slot, e.g. the third element gives 2, or -1 for an element
            // not in the array.
            int characterIndex = Array.IndexOf(storyCharacterElements, selectedElement);
            OnAddCharacterSelected?.Invoke(characterIndex);
        }

        private void OnSelectEditCharacter(StoryCharacterElement selectedElement) 
        {
            int characterIndex = Array.IndexOf(storyCharacterElements, selectedElement);
            OnEditCharacterSelected?.Invoke(characterIndex);
        }
        
        private void OnSelectRemoveCharacter(StoryCharacterElement removedElement)
        {
            int characterIndex = Array.IndexOf(storyCharacterElements, removedElement);
            OnRemoveCharacterSelected?.Invoke(characterIndex);
        }

        public void LoadAddedCharacters(CharacterData[] addedCharacters)
        {
            // Iterates over the elements, reading addedCharacters at each index: filled slots get
            // name, body type and both sprites, empty ones an empty preview, and the edit button
            // is shown only for filled slots.
            for (int i = 0; i < storyCharacterElements.Length; i++)
            {
                if (addedCharacters[i] != null)
                {
                    string name = addedCharacters[i].sheetData.name;
                    BodyType bodyType = addedCharacters[i].bodyType;
                    Sprite thumbnailSprite = addedCharacters[i].thumbnailSprite;
                    Sprite fullBodySprite = addedCharacters[i].fullBodySprite;
                    
                    storyCharacterElements[i].SetCharacterPreview(name, bodyType, thumbnailSprite, fullBodySprite);
                }
                else
                {
                    storyCharacterElements[i].SetPreviewEmpty();
                }
                
                storyCharacterElements[i].SetEditCharacterButtonActive(addedCharacters[i] != null);
            }
        }

        public void SetContinueButtonInteractable(bool interactable) => continueButton.interactable = interactable;

        /// <summary>
        /// Switches the edit-sheet button on every element together.
        /// </summary>
        public void SetEditSheetsAvailability(bool areAvailable)
        {
            for (int i = 0; i < storyCharacterElements.Length; i++)
                storyCharacterElements[i].SetEditSheetButtonActive(areAvailable);
        }

        /// <summary>
        /// Each call overwrites the accept action on the confirmation data, so only the latest
        /// callback runs when it is accepted.
        /// </summary>
        public void ShowReturnConfirmation(Action onAccept)
        {
            returnConfirmation.acceptAction = () =>
            {
                onAccept?.Invoke();
            };
            
            OnConfirmationThrown?.Invoke(returnConfirmation);
        }

        public void ShowRemoveCharacterConfirmation(Action onAccept)
        {
            removeCharacterConfirmation.acceptAction = () =>
            {
                onAccept?.Invoke();
            };

            OnConfirmationThrown?.Invoke(removeCharacterConfirmation);
        }

        /// <summary>
        /// Only empties the element's preview; its edit button keeps its current state.
        /// </summary>
        public void RemoveCharacterFromSlot(int slotIndex) => storyCharacterElements[slotIndex].SetPreviewEmpty();

        public void ShowRemoveCharacterError()
        {
            // Raised with a null argument array, so the error message gets no extra values.
            OnErrorThrown?.Invoke(deleteCharacterError, null);
        }
    }
}
