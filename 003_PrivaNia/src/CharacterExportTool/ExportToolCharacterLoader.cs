/*
 * Spawns the story's characters for the export tool, shows one at a time, and lets the expression
 * buttons change its face. Init spawns an object for every filled slot, fills the icon buttons,
 * and selects the first filled slot. SelectCharacter activates the chosen object and hides the
 * others. It also points the sprite selector at that object and brings the expression panel and
 * outlines into line with it. On the first frame, LateUpdate points the sprite selector at the
 * first spawned character again. Init has to run before that first LateUpdate, because LateUpdate
 * reads the spawned array.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.ImmersiveStage;
using PrivaNia.Presentation;
using PrivaNia.UI;

namespace PrivaNia.CharacterExportTool
{
    public class ExportToolCharacterLoader : MonoBehaviour
    {
        [SerializeField] private StoryCharactersData characterData = null;
        [SerializeField] private AssetSpawner assetSpawner = null;
        /// <summary>
        /// Indexed with the same slot indices as storyCharacters, so it needs at least as many
        /// entries as the story has slots.
        /// </summary>
        [SerializeField] private AddCharacterPopUpSlot[] characterIconButton = null;
        [SerializeField] private GameObject expressionButtonsPanel = null;
        [SerializeField] private Button[] expressionButtons = null;
        /// <summary>
        /// Parallel to expressionButtons and indexed by button index. Each button's index is also
        /// the CharacterExpression value it applies.
        /// </summary>
        [SerializeField] private Outline[] expressionButtonsOutlines = null;
        [SerializeField] private SpriteSelector spriteSelector = null;

        private CharacterData[] storyCharacters = null;
        private GameObject[] spawnedCharacters = null;
        private CharacterData selectedCharacterData = null;

        /// <summary>
        /// -1 means no expression outline is highlighted, which is the case before any expression
        /// is chosen and for abstract characters.
        /// </summary>
        private int currentlySelectedExpressionIndex = -1;
        /// <summary>
        /// Makes the LateUpdate selection run only once.
        /// </summary>
        private bool firstCharSelected = false;

        private void Awake()
        {
            for (int i = 0; i < expressionButtons.Length; i++)
            {
                // A copy is made per iteration. A lambda capturing the for variable directly would
                // see its final value, expressionButtons.Length, for every button.
                int buttonIndex = i;
                expressionButtons[i].onClick.AddListener(() => OnChangeExpression(buttonIndex));
                expressionButtonsOutlines[i].enabled = false;
            }
        }

        void LateUpdate()
        {
            // This targets the first filled slot, which is the same slot Init selects, because
            // spawned objects exist exactly where story characters are non-null.
            if (!firstCharSelected)
            {
                firstCharSelected = true;
                for (int i = 0; i < spawnedCharacters.Length; ++i)
                {
                    if ( spawnedCharacters[i] == null )
                        continue;
                    spriteSelector.SelectSpriteTransformer(spawnedCharacters[i].GetComponent<SpriteTransformer>());
                    break;
                }
            }   
        }

        private void OnDestroy()
        {
            for (int i = 0; i < expressionButtons.Length; i++)
                expressionButtons[i].onClick.RemoveAllListeners();
        }

        private void OnChangeExpression( int buttonIndex )
        {
            // Abstract bodies have no expressions, so the click is ignored and the highlighted
            // outline stays as it was.
            if ( selectedCharacterData.bodyType == BodyType.Abstract )
                return;
            else
            {
                // The previous outline is switched off before the new one is switched on, which
                // keeps at most one outline lit.
                if ( currentlySelectedExpressionIndex != -1)
                    expressionButtonsOutlines[currentlySelectedExpressionIndex].enabled = false;
                currentlySelectedExpressionIndex = buttonIndex;
                expressionButtonsOutlines[buttonIndex].enabled = true;

                // The button index is cast directly to CharacterExpression; for example, button 2
                // applies (CharacterExpression)2.
                assetSpawner.SetCharacterExpression( selectedCharacterData , (CharacterExpression)currentlySelectedExpressionIndex);
            }
        }

        public void Init()
        {
            storyCharacters = characterData.data.addedCharacters;
            // Sized to the slot count rather than to storyCharacters. Slots without a character
            // stay null, and every loop over this array skips them.
            spawnedCharacters = new GameObject[StoryData.CharacterSlotsCount];

            for (int i = 0; i < storyCharacters.Length; i++)
            {
                if ( storyCharacters[i] == null )
                    continue;

                GameObject spawnedCharacter = assetSpawner.SpawnCharacter( storyCharacters[i] );
                spawnedCharacter.transform.localScale = Vector3.one * assetSpawner.GetInitialCharacterScaleFactor();
                spawnedCharacter.transform.position = Vector3.zero;
                spawnedCharacter.transform.rotation = Quaternion.identity;

                spawnedCharacters[i] = spawnedCharacter;

                // The spawned object must carry a SortingGroup; otherwise GetComponent returns
                // null and this line throws.
                spawnedCharacter.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Default";
            }

            for (int i = 0; i < storyCharacters.Length; i++)
            {
                if ( storyCharacters[i] != null )
                {
                    // Filled slots show the character's name and thumbnail with expression None,
                    // while empty slots are cleared.
                    characterIconButton[i].SetCharacterData( storyCharacters[i].sheetData.name, storyCharacters[i].thumbnailSprite, CharacterExpression.None, true );
                }
                else
                {
                    characterIconButton[i].SetAsEmpty();
                }
            }

            // Example: slots [null, A, B] give index 1, so A is shown first. If every slot is
            // empty, nothing is selected and selectedCharacterData stays null.
            int index = System.Array.FindIndex( storyCharacters, storyCharacter => storyCharacter != null);
            if (index != -1)
                SelectCharacter(index);
        }

        /// <summary>
        /// An index that is out of range or points at an empty slot hides every spawned character
        /// and leaves the previous selection data in place.
        /// </summary>
        public void SelectCharacter(int index)
        {
            for (int i = 0; i < spawnedCharacters.Length; ++i)
            {
                if ( spawnedCharacters[i] == null )
                    continue;

                if (i == index)
                {
                    selectedCharacterData = storyCharacters[i];
                    bool canChangeExpressions = selectedCharacterData.bodyType != BodyType.Abstract ;
                    
                    spawnedCharacters[i].SetActive(true);
                    spriteSelector.SelectSpriteTransformer(spawnedCharacters[i].GetComponent<SpriteTransformer>());
                    
                    expressionButtonsPanel.SetActive( canChangeExpressions );
                    // Reapplies the character's stored expression through OnChangeExpression,
                    // which moves the outline and sets the expression on the spawned asset.
                    if (canChangeExpressions)
                        OnChangeExpression( (int)selectedCharacterData.expression.content.expression );
                    else
                    {
                        // Abstract characters hide the panel, and the outline is cleared so that
                        // no stale highlight remains when another character is selected later.
                        if ( currentlySelectedExpressionIndex != -1)
                            expressionButtonsOutlines[currentlySelectedExpressionIndex].enabled = false;
                        currentlySelectedExpressionIndex = -1;
                    }
                }
                else
                    spawnedCharacters[i].SetActive(false);
            }
        }

        /// <summary>
        /// Null until a filled slot has been selected.
        /// </summary>
        public CharacterData GetSelectedCharacterData()
        {
            return selectedCharacterData;
        }
    }
}
