/*
 * Shows one character-sheet slot as a button, with either a filled or an empty look, and tells
 * listeners when it is clicked. Awake caches the Button, Start hooks its click to raise OnSelected
 * with this instance, and OnDestroy unhooks it. SetCharacterData picks the look and whether the
 * button can be clicked, and the three SetAs methods each pair IsFinished with a background color.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia.UI {
        
	[RequireComponent(typeof(Button))]
	public class CharacterSheetSelectorButton : MonoBehaviour
	{
                [Header("Main Panels")]
                [SerializeField] private GameObject characterAddedPanel = null;
                [SerializeField] private GameObject characterNotAddedPanel = null;
                [Header("Images")]
                [SerializeField] private Image characterThumbnail = null;
                [SerializeField] private Image selectorBackground = null;
                [Header("Texts")]
                [SerializeField] private TMP_Text characterNameText = null;

                [Header("Color Settings")]
                [SerializeField] private Color editingFinishedColor;
                [SerializeField] private Color editingInProgressColor;
                [SerializeField] private Color editingPendingColor;

                /// <summary>
                /// Assigned in Awake, before Start subscribes to its click and before
                /// SetCharacterData toggles interactability.
                /// </summary>
                private Button button = default;
                /// <summary>
                /// The SetAs methods set this, and SetCharacterData also sets it to true for null
                /// data, so an empty slot counts as finished.
                /// </summary>
                public bool IsFinished { get; private set; }
                public event System.Action<CharacterSheetSelectorButton> OnSelected;

                private void Awake() {
			button = GetComponent<Button>();
		}

		private void Start() {
			button.onClick.AddListener(OnSelect);
		}

		private void OnDestroy() {
			button.onClick.RemoveListener(OnSelect);
		}

		private void OnSelect() {
                                OnSelected?.Invoke(this);
                }

                public void SetCharacterData(CharacterSheetData characterSheetData, Sprite sprite) {
                                // Null data means an empty slot: the not-added panel shows, clicks
                                // are disabled and the name is cleared.
                                var allowButtonInteract = characterSheetData != null;

                                characterAddedPanel.SetActive(allowButtonInteract);
                                characterNotAddedPanel.SetActive(!allowButtonInteract);
                                button.interactable = allowButtonInteract;

                                if(allowButtonInteract) {
						// Only the thumbnail update depends on this check, so a null sprite keeps
						// the previous image while the name is still updated.
						if(sprite != null)
                                                UpdateCharacterThumbnail(sprite);
                                                UpdateCharacterName(characterSheetData.name);
                                } else {
						IsFinished = true;
						characterNameText.text = string.Empty;
                                }
                }

				/// <summary>
				/// The background color is changed only here and in the two methods below;
				/// SetCharacterData never touches it.
				/// </summary>
				public void SetAsFinished() {
						IsFinished = true;
						selectorBackground.color = editingFinishedColor;
				}

				public void SetAsInProgress() {
						IsFinished = false;
						selectorBackground.color = editingInProgressColor;
				}

				public void SetAsPending() {
						IsFinished = false;
						selectorBackground.color = editingPendingColor;
				}

				public void UpdateCharacterThumbnail(Sprite thumbnailSprite) => characterThumbnail.sprite = thumbnailSprite;
                public void UpdateCharacterName(string name) => characterNameText.text = name;
	}
}
