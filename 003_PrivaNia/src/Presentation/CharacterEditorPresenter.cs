/*
 * Runs the screens for creating or editing one story character. The user picks a body type, then
 * either builds a humanoid from head, face, body and expression parts or picks an object from a
 * list sorted by category. The result goes into one slot of the story's character array and is
 * saved to the server. The constructor checks whether that slot is already filled, and the result
 * steers the start screen, random filling, create versus update, and the end message. Part and
 * object content is fetched when first selected and cached, and both save handlers run WriteOutput
 * before the server call because the save callback writes into the StoryCharactersOutput that
 * WriteOutput builds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PrivaNia.Common;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.DataHandling;
using UnityEngine;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// StoryCharactersOutput is the presenter's only public result, and it is handed back alongside
    /// the message given to view.Finalize.
    /// </summary>
    public class CharacterEditorPresenter : Presenter<CharacterEditorView>
    {
        /// <summary>
        /// Set by WriteOutput or ExitEditor and null until one of them runs, so it is meaningful
        /// only after a save has started or the editor has been exited.
        /// </summary>
        public StoryCharacters StoryCharactersOutput { get; private set; }


        /// <summary>
        /// Created for the current platform in the constructor and used for the create, update and
        /// delete calls on the story's characters.
        /// </summary>
        private readonly IStorySaver storySaver;

        /// <summary>
        /// Humanoid part retrievers are looked up by the chosen body type, and OnDispose disposes
        /// the entry for every body type except Abstract.
        /// </summary>
        private readonly Dictionary<BodyType, ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>> headRetrievers;
        private readonly Dictionary<BodyType, ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>> faceRetrievers;
        private readonly Dictionary<BodyType, ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>> bodyRetrievers;
        /// <summary>
        /// Expressions and objects do not depend on body type, so a single retriever serves each of
        /// them.
        /// </summary>
        private readonly ContentRetriever<CharacterExpressionItemData, CharacterExpressionContentData> expressionsRetriever;
        private readonly ContentRetriever<ElementItemData, ElementContentData> objectsRetriever;

        /// <summary>
        /// Item lists per editor category, rebuilt by GetAvailableBodyParts; Skin is stored with a
        /// null list because skin is chosen as a colour, not as an item.
        /// </summary>
        private readonly Dictionary<HumanoidEditorCategory, List<CharacterItemData>> humanoidCategoriesData = new Dictionary<HumanoidEditorCategory, List<CharacterItemData>>();
        /// <summary>
        /// Content already fetched, filled by OnUpdateHumanoidPart and read by
        /// OnSaveHumanoidCharacter; these caches are never cleared, so going back to an earlier
        /// choice needs no new fetch.
        /// </summary>
        private readonly List<CharacterHeadContentData> headsRetrieved = new List<CharacterHeadContentData>();
        private readonly List<CharacterFaceContentData> facesRetrieved = new List<CharacterFaceContentData>();
        private readonly List<CharacterBodyContentData> bodiesRetrieved = new List<CharacterBodyContentData>();
        private readonly List<CharacterExpressionContentData> expressionsRetrieved = new List<CharacterExpressionContentData>();

        /// <summary>
        /// Replaced as a whole by GetAvailableObjectCharacters; category lists and random picks are
        /// filtered from it.
        /// </summary>
        private List<ElementItemData> availableObjects = new List<ElementItemData>();
        /// <summary>
        /// Object content received so far, matched by id in OnUpdateObjectSelection so an item
        /// whose content has arrived is not fetched again.
        /// </summary>
        private readonly List<ElementContentData> objectsContentRetrieved = new List<ElementContentData>();

        /// <summary>
        /// storyEdition supplies the story id for server calls and the stage being edited;
        /// storyCharacters is the input state, whose arrays are also written in place.
        /// </summary>
        private readonly StoryEdition storyEdition;
        private readonly StoryCharacters storyCharacters;

        /// <summary>
        /// The same array as storyCharacters.addedCharacters, so a write to a slot here is also
        /// visible through the input object.
        /// </summary>
        private CharacterData[] addedCharacters;
        /// <summary>
        /// Last item id chosen per body part, -1 until a choice is made; content responses are
        /// compared with it so that an answer for an older choice is not shown.
        /// </summary>
        private readonly Dictionary<BodyPart, int> lastHumanoidPartsChosenIds = new Dictionary<BodyPart, int>();
        /// <summary>
        /// Content of the object now in the preview; OnSaveObjectCharacter reads its id and sound,
        /// so it must be set before an object save.
        /// </summary>
        private ElementContentData objectCharacterPreviewed;
        /// <summary>
        /// Count of humanoid part content fetches not yet answered; OnUpdateHumanoidPart uses it to
        /// gate the save button.
        /// </summary>
        private int partsBeingRetrievedCount;
        /// <summary>
        /// Id of the most recently selected object, used the way lastHumanoidPartsChosenIds is
        /// used, to drop late content responses.
        /// </summary>
        private int lastObjectCharacterChosenId;
        /// <summary>
        /// Slot being created or edited, taken once from storyCharacters.nextSlotToAddIndex and
        /// never changed afterwards.
        /// </summary>
        private int characterToAddIndex;
        /// <summary>
        /// True when the slot already held a character when the editor opened.
        /// </summary>
        private bool isEditingPreviousCharacter;

        /// <summary>
        /// BodyType.COUNT marks that no body type has been chosen yet.
        /// </summary>
        private BodyType characterToCreateBodyType = BodyType.COUNT;

        #region Lifecycle

        /// <summary>
        /// Order matters here: the editing flag and the body type must be set before
        /// LoadCharacterEditorForBodyType and SetInitialScreen read them. An existing character
        /// starts loading straight away; a new one waits until a body type is selected.
        /// </summary>
        public CharacterEditorPresenter(
            CharacterEditorView view,
            Dictionary<BodyType, ContentRetriever<CharacterHeadItemData, CharacterHeadContentData>> headRetrievers,
            Dictionary<BodyType, ContentRetriever<CharacterFaceItemData, CharacterFaceContentData>> faceRetrievers,
            Dictionary<BodyType, ContentRetriever<CharacterBodyItemData, CharacterBodyContentData>> bodyRetrievers,
            ContentRetriever<CharacterExpressionItemData, CharacterExpressionContentData> expressionsRetriever,
            ContentRetriever<ElementItemData, ElementContentData> objectsRetriever,
            StoryEdition storyEdition, StoryCharacters storyCharacters) : base(view)
        {
            storySaver = DataSavingUtility.CreateStorySaverForPlatform();

            this.headRetrievers = headRetrievers;
            this.faceRetrievers = faceRetrievers;
            this.bodyRetrievers = bodyRetrievers;
            this.expressionsRetriever = expressionsRetriever;
            this.objectsRetriever = objectsRetriever;

            this.storyEdition = storyEdition;
            this.storyCharacters = storyCharacters;

            // Every body part starts at -1, so the indexer reads in OnUpdateHumanoidPart always
            // find a key.
            for (int i = 0; i < (int)BodyPart.COUNT; i++)
            {
                lastHumanoidPartsChosenIds.Add((BodyPart)i, -1);
            }

            addedCharacters = storyCharacters.addedCharacters;
            characterToAddIndex = storyCharacters.nextSlotToAddIndex;
            // A non-null slot means an existing character, and its saved body type then chooses
            // the editor directly, skipping the body type screen.
            isEditingPreviousCharacter = storyCharacters.addedCharacters[characterToAddIndex] != null;
            characterToCreateBodyType = isEditingPreviousCharacter ? addedCharacters[characterToAddIndex].bodyType : BodyType.COUNT;

            if (isEditingPreviousCharacter)
                LoadCharacterEditorForBodyType();

            urlOpener = UrlOpenerCreator.Create();

            SetInitialScreen();
        }

        /// <summary>
        /// Abstract characters are handled in this code only through the objects retriever, so the
        /// humanoid part dictionaries are disposed for every other body type.
        /// </summary>
        protected override void OnDispose()
        {
            for (int i = 0; i < (int)BodyType.COUNT; i++)
            {
                if (i != (int)BodyType.Abstract)
                {
                    headRetrievers[(BodyType)i].Dispose();
                    faceRetrievers[(BodyType)i].Dispose();
                    bodyRetrievers[(BodyType)i].Dispose();
                }
            }

            expressionsRetriever.Dispose();
            objectsRetriever.Dispose();
        }

        /// <summary>
        /// Each handler subscribed here has a matching unsubscribe in RemoveViewListeners, so any
        /// event added to one list must be added to both.
        /// </summary>
        protected override void AddViewListeners()
        {
            view.OnReturned += OnReturn;
            view.OnBodyTypeSelected += OnSelectBodyType;
            view.OnHumanoidItemUpdated += OnUpdateHumanoidItem;
            view.OnHumanoidSkinColorUpdated += OnUpdateHumanoidSkinColor;
            view.OnRandomHumanoidCharacterSelected += OnSelectRandomHumanoidCharacter;
            view.OnObjectCategoryChanged += OnChangeObjectCategory;
            view.OnRandomObjectCharacterSelected += OnSelectRandomObjectCharacter;
            view.OnObjectCharacterUpdated += OnUpdateObjectSelection;
            view.OnHumanoidCharacterSaved += OnSaveHumanoidCharacter;
            view.OnObjectCharacterSaved += OnSaveObjectCharacter;
            view.OnNewItemInfoSelected += OpenNewItemUrl;
        }

        protected override void RemoveViewListeners()
        {
            view.OnReturned -= OnReturn;
            view.OnBodyTypeSelected -= OnSelectBodyType;
            view.OnHumanoidItemUpdated -= OnUpdateHumanoidItem;
            view.OnHumanoidSkinColorUpdated -= OnUpdateHumanoidSkinColor;
            view.OnRandomHumanoidCharacterSelected -= OnSelectRandomHumanoidCharacter;
            view.OnObjectCategoryChanged -= OnChangeObjectCategory;
            view.OnRandomObjectCharacterSelected -= OnSelectRandomObjectCharacter;
            view.OnObjectCharacterUpdated -= OnUpdateObjectSelection;
            view.OnHumanoidCharacterSaved -= OnSaveHumanoidCharacter;
            view.OnObjectCharacterSaved -= OnSaveObjectCharacter;
            view.OnNewItemInfoSelected -= OpenNewItemUrl;
        }

        /// <summary>
        /// Opened by OpenNewItemUrl when the view reports that new item info was selected.
        /// </summary>
        private const string newItemUrl = "http://www.storycontest.example/concurso";
        /// <summary>
        /// Assigned in the constructor, after the first loading for an edited character has been
        /// started.
        /// </summary>
        private IUrlOpener urlOpener = null;

        /// <summary>
        /// A new character starts on the body type chooser; an existing one goes straight to the
        /// humanoid or object editor, with Abstract meaning object.
        /// </summary>
        protected override void SetInitialScreen()
        {
            CharacterEditorScreen screenToOpen = CharacterEditorScreen.NONE;

            if (!isEditingPreviousCharacter)
                screenToOpen = CharacterEditorScreen.BodyType;
            else
                screenToOpen = addedCharacters[characterToAddIndex].bodyType != BodyType.Abstract ? CharacterEditorScreen.HumanoidEditor : CharacterEditorScreen.ObjectEditor;
            view.ShowScreen(screenToOpen);
        }

        #endregion

        #region Logic
        /// <summary>
        /// A new character always ends with AddedCharacter. An edited one reports whether its sheet
        /// data is sufficiently complete, read from the slot after WriteOutput has stored the
        /// character there.
        /// </summary>
        private CharacterEditorEndMessage GetCompleteEditionEndMessage()
        {
            CharacterEditorEndMessage endMessage;
            if (!isEditingPreviousCharacter)
                endMessage = CharacterEditorEndMessage.AddedCharacter;
            else
                endMessage = addedCharacters[characterToAddIndex].sheetData.IsSufficientlyComplete() ? 
                    CharacterEditorEndMessage.EditedCompleteCharacter : CharacterEditorEndMessage.EditedIncompleteCharacter;

            return endMessage;
        }
        /// <summary>
        /// Requests the head, face, body and expression lists together and calls onLoaded from
        /// whichever response comes last: each callback sets its own flag, then checks the other
        /// three. Example: if faces, bodies and expressions arrive first, only the head callback
        /// sees all three other flags set, so it alone invokes onLoaded.
        /// </summary>
        private void GetAvailableBodyParts(Action onLoaded, Action onError)
        {
            // Locals captured by the four callbacks, so each call of this method starts with all
            // four flags false.
            bool headsRetrieved = false;
            bool facesRetrieved = false;
            bool bodiesRetrieved = false;
            bool expressionsRetrieved = false;

            // Cleared first because the callbacks use Dictionary.Add, which throws on a key
            // already present, as after a body type change.
            humanoidCategoriesData.Clear();
            humanoidCategoriesData.Add(HumanoidEditorCategory.Skin, null);

            headRetrievers[characterToCreateBodyType].GetItems(headItems =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Head, headItems.OfType<CharacterItemData>().ToList());
                headsRetrieved = true;

                if (facesRetrieved && bodiesRetrieved && expressionsRetrieved)
                    onLoaded?.Invoke();
            },
            () => onError?.Invoke());

            faceRetrievers[characterToCreateBodyType].GetItems(faceItems =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Face, faceItems.OfType<CharacterItemData>().ToList());
                facesRetrieved = true;

                if (headsRetrieved && bodiesRetrieved && expressionsRetrieved)
                    onLoaded?.Invoke();

            }, () => onError?.Invoke());

            bodyRetrievers[characterToCreateBodyType].GetItems(bodyItems =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Body, bodyItems.OfType<CharacterItemData>().ToList());
                bodiesRetrieved = true;

                if (headsRetrieved && facesRetrieved && expressionsRetrieved)
                    onLoaded?.Invoke();

            }, () => onError?.Invoke());

            // Expressions come from the single shared retriever, whatever the body type.
            expressionsRetriever.GetItems(expressionItems =>
            {
                humanoidCategoriesData.Add(HumanoidEditorCategory.Expression, expressionItems.OfType<CharacterItemData>().ToList());
                expressionsRetrieved = true;

                if (headsRetrieved && facesRetrieved && bodiesRetrieved)
                    onLoaded?.Invoke();

            }, () => onError?.Invoke());
        }

        /// <summary>
        /// Stores the full object list and reports success; filtering by category happens later in
        /// GetEligibleObjects.
        /// </summary>
        private void GetAvailableObjectCharacters(Action onLoaded, Action onError)
        {
            objectsRetriever.GetItems(objectItems =>
            {
                availableObjects = objectItems;
                onLoaded?.Invoke();
            }, () => onError?.Invoke());
        }

        /// <summary>
        /// Stamps slot and stage data onto the character, stores it in its slot and builds
        /// StoryCharactersOutput. The output's nextSlotToAddIndex stays this slot only in
        /// single-sheet mode and is -1 otherwise.
        /// </summary>
        private void WriteOutput(CharacterData addedCharacter)
        {
            int editionIndex = storyEdition.stageBeingEditedIndex;
            int nextSlotIndex = storyCharacters.isEditingSingleSheet ? characterToAddIndex : -1;

            addedCharacter.slotIndex = characterToAddIndex;
            addedCharacter.wasAddedThroughStoryChanges = storyCharacters.isAddingThroughChanges;

            // Only a new character records the stage it was added in; an edited one keeps its
            // original stage.
            if (!isEditingPreviousCharacter)
                addedCharacter.stageIndexOfAddition = editionIndex;

            // Zero means no position was requested; otherwise only the x coordinate is set, and
            // only for the stage being edited.
            if (storyCharacters.nextCharacterPositionX != 0)
                addedCharacter.Positions[editionIndex] = new Vector3(storyCharacters.nextCharacterPositionX, 0, 0);

            // Humanoids copy the chosen expression into every entry of Expressions, so expression
            // and its content must be set, as OnSaveHumanoidCharacter does when expression items
            // exist.
            if (addedCharacter.bodyType != BodyType.Abstract)
            {
                for (int i = 0; i < addedCharacter.Expressions.Length; i++)
                    addedCharacter.Expressions[i] = addedCharacter.expression.content.expression;
            }

            // A character added in an earlier stage keeps its hidden flags. Otherwise it is hidden
            // in each stage before the edited one and shown from there on. Example: a new
            // character, editionIndex 2, four entries gives true, true, false, false.
            for (int i = 0; i < addedCharacter.IsHidden.Length; i++)
            {
                addedCharacter.IsHidden[i] = addedCharacter.stageIndexOfAddition < editionIndex ? addedCharacter.IsHidden[i] : i < editionIndex;
            }

            // Stored before the save request, so the slot holds the character while saving runs; a
            // failed new save clears it again.
            addedCharacters[characterToAddIndex] = addedCharacter;

            // The output refers to the same addedCharacters and id arrays as the input; the arrays
            // are not copied.
            StoryCharactersOutput = new StoryCharacters
            {
                addedCharacters = addedCharacters,
                nextSlotToAddIndex = nextSlotIndex,
                isEditingSingleSheet = storyCharacters.isEditingSingleSheet,
                isAddingThroughChanges = storyCharacters.isAddingThroughChanges,
                storyCharactersIds = storyCharacters.storyCharactersIds,
                phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
            };
        }

        /// <summary>
        /// Builds a request from the character and either creates it on the server, for a new
        /// character, or updates it under the id stored for its slot. The loading indicator is
        /// hidden on both success and failure. finalizeAction runs only on success; on failure the
        /// view shows a save error.
        /// </summary>
        private void SaveStoryCharacter(CharacterData characterData, Action finalizeAction)
        {
            StoryCharacterRequest storyCharacterRequest = SingletonMonoBehaviour<DatabaseTranslationManager>.Instance.GetStoryCharacterRequest(characterData, storyEdition.storyId);

            view.ShowLoading();

            if (!isEditingPreviousCharacter)
            {
                storySaver.SaveStoryCharacter(storyCharacterRequest, storyEdition.storyId, (StoryCharacter storyCharacter) =>
                {
                    view.HideLoading();
                    // The new server id goes into the shared id array at this slot, which relies
                    // on WriteOutput having already built StoryCharactersOutput.
                    StoryCharactersOutput.storyCharactersIds[characterToAddIndex] = storyCharacter.id;
                    finalizeAction?.Invoke();
                }, () =>
                {
                    view.HideLoading();
                    // The unsaved character leaves the slot that WriteOutput gave it.
                    addedCharacters[characterToAddIndex] = null;
                    view.ShowCharacterSaveError();
                });
            }
            else
            {
                // Editing reads the id that was stored for this slot when the character was first
                // saved.
                int storyCharacterId = storyCharacters.storyCharactersIds[characterToAddIndex];
                storySaver.UpdateStoryCharacter(storyCharacterId, storyCharacterRequest, storyEdition.storyId, () =>
                {
                    view.HideLoading();
                    finalizeAction?.Invoke();
                }, () =>
                {
                    view.HideLoading();
                    view.ShowCharacterSaveError();
                });
            }
        }

        /// <summary>
        /// Builds one set-up per humanoid category from the character in the slot, using -1 where a
        /// part is missing or the category has no item, such as skin. For a new character every
        /// entry stays null and the view receives the array that way.
        /// </summary>
        private void LoadCurrentHumanoidSetUps()
        {
            CharacterEditorItemSetUp[] humanoidSetUps = new CharacterEditorItemSetUp[(int)HumanoidEditorCategory.COUNT];
            CharacterData addedCharacter = addedCharacters[characterToAddIndex];

            if (addedCharacter != null)
            {
                for (int i = 0; i < humanoidSetUps.Length; i++)
                {
                    switch ((HumanoidEditorCategory)i)
                    {
                        case HumanoidEditorCategory.Skin:
                            humanoidSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = -1,
                                itemColor = addedCharacter.skinColor
                            };
                            break;
                        case HumanoidEditorCategory.Head:
                            humanoidSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = addedCharacter.head != null ? addedCharacter.head.item.id : -1,
                                itemColor = addedCharacter.hairColor
                            };
                            break;
                        case HumanoidEditorCategory.Face:
                            humanoidSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = addedCharacter.face != null ? addedCharacter.face.item.id : -1,
                                itemColor = null
                            };
                            break;
                        case HumanoidEditorCategory.Body:
                            humanoidSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = addedCharacter.body != null ? addedCharacter.body.item.id : -1,
                                itemColor = null
                            };
                            break;
                        case HumanoidEditorCategory.Expression:
                            humanoidSetUps[i] = new CharacterEditorItemSetUp()
                            {
                                itemId = addedCharacter.expression != null ? addedCharacter.expression.item.id : -1,
                                itemColor = null
                            };
                            break;
                    }
                }
            }

            view.SetUpHumanoidPreview(humanoidSetUps);
        }
        #endregion

        #region Events
        /// <summary>
        /// Records the choice before loading, because LoadCharacterEditorForBodyType reads
        /// characterToCreateBodyType to pick the retrievers.
        /// </summary>
        private void OnSelectBodyType(BodyType bodyType)
        {
            CharacterEditorScreen screen = bodyType != BodyType.Abstract ? CharacterEditorScreen.HumanoidEditor : CharacterEditorScreen.ObjectEditor;
            characterToCreateBodyType = bodyType;

            LoadCharacterEditorForBodyType();

            view.ShowScreen(screen);
        }

        /// <summary>
        /// FindAll returns a new list, so indices into the result are positions within that
        /// category only.
        /// </summary>
        private List<ElementItemData> GetEligibleObjects(ElementCategory objectCategory)
        {
            return availableObjects.FindAll(element => element.category == objectCategory);
        }

        /// <summary>
        /// Shows loading, then fetches either the humanoid part lists or the object list for the
        /// chosen body type. On success a new character is filled at random, while an existing one
        /// is restored: humanoid parts through LoadCurrentHumanoidSetUps, an object by opening its
        /// category at its position there.
        /// </summary>
        private void LoadCharacterEditorForBodyType()
        {
            view.ShowLoading();

            if(characterToCreateBodyType != BodyType.Abstract)
            {
                // 1. Get available body parts
                GetAvailableBodyParts(() =>
                {
                    view.HideLoading();
                    view.LoadAvailableHumanoidItems(humanoidCategoriesData);

                    LoadCurrentHumanoidSetUps();

                    if(!isEditingPreviousCharacter)
                        view.RandomizeCharacter();
                },
                () =>
                {
                    view.HideLoading();
                    view.ShowBodyPartsError();
                });
            }
            else // 1. Get available object characters
            {
                // Object saving stays disabled until a selected object's content has arrived in
                // OnUpdateObjectSelection.
                view.SetSaveObjectButtonInteractable(false);
                GetAvailableObjectCharacters(() =>
                {
                    view.HideLoading();

                    if (isEditingPreviousCharacter)
                    {
                        // The saved object is found by objectId, then located within its own
                        // category. Example: if it is the third item of its category,
                        // indexInEligible is 2, whatever its position in availableObjects.
                        ElementItemData previewedItem = availableObjects.Find(objectItem => objectItem.id == addedCharacters[characterToAddIndex].objectId);
                        ElementCategory category = previewedItem.category;
                        List<ElementItemData> eligibleObjectsForCategory = GetEligibleObjects(category);
                        int indexInEligible = eligibleObjectsForCategory.IndexOf(previewedItem);
                        view.LoadAvailableObjects(eligibleObjectsForCategory, (int)category, indexInEligible);
                    }
                    else
                    {
                        OnSelectRandomObjectCharacter();
                    }
                },
                () =>
                {
                    view.HideLoading();
                    view.ShowObjectsError();
                });
            }
        }
        
        /// <summary>
        /// The content is stored whatever it is, but the view is told to change the preview only
        /// when the bool test on the content passes.
        /// </summary>
        private void UpdatePreviewedObject(ElementContentData objectContentData, string elementName)
        {
            objectCharacterPreviewed = objectContentData;
            if(objectCharacterPreviewed)
                view.ChangeObjectCharacterInPreview(elementName, objectCharacterPreviewed.fullSprite, objectCharacterPreviewed.sound);
        }

        /// <summary>
        /// Switching category always shows the first item of the new category.
        /// </summary>
        private void OnChangeObjectCategory(ElementCategory objectCategory)
        {
            view.LoadAvailableObjects(GetEligibleObjects(objectCategory), (int)objectCategory, 0);
        }

        /// <summary>
        /// Cached content is shown at once; otherwise saving is disabled, the content is fetched
        /// and shown only if this object is still the latest choice. Example: select A, then B
        /// before A's content arrives; A's content is cached but not shown, and the button stays
        /// off until B's arrives.
        /// </summary>
        private void OnUpdateObjectSelection(ElementItemData objectItem)
        {
            // If object content has been retrieved, update content
            // If not, retrieve object content
            ElementContentData objectContentAlreadyRetrieved = objectsContentRetrieved.Find(objectContent => objectContent.id == objectItem.id);
            bool objectContentAlreadyAvailable = objectContentAlreadyRetrieved != null;

            lastObjectCharacterChosenId = objectItem.id;
            view.SetSaveObjectButtonInteractable(objectContentAlreadyAvailable);

            if (!objectContentAlreadyAvailable)
            {
                objectsRetriever.GetContent(objectItem.contentReference, (objectContent) =>
                {
                    // Keeps the cache free of duplicates when one item was fetched again before
                    // its first answer came back.
                    if(!objectsContentRetrieved.Contains(objectContent))
                        objectsContentRetrieved.Add(objectContent);

                    if (lastObjectCharacterChosenId == objectItem.id)
                    {
                        UpdatePreviewedObject(objectContent, objectItem.name);
                        view.SetSaveObjectButtonInteractable(true);
                    }
                },
                () => view.ShowObjectsError());
            }
            else
            {
                UpdatePreviewedObject(objectContentAlreadyRetrieved, objectItem.name);
            }
        }

        /// <summary>
        /// Builds or updates the character from the ids and colours in the view's set-ups. Each
        /// part whose item list is not empty gets its item, its cached content and the retriever's
        /// item reference, found by the item's index in that list. Item and content references are
        /// then registered as active with the addressable assets manager.
        /// </summary>
        private void OnSaveHumanoidCharacter(CharacterPreviews characterPreviews, CharacterEditorItemSetUp[] itemSetUps)
        {
            // Editing reuses the object already in the slot, so its fields are changed in place.
            CharacterData characterData = isEditingPreviousCharacter ? addedCharacters[characterToAddIndex] : new CharacterData();
            List<CharacterItemData> headItems = humanoidCategoriesData[HumanoidEditorCategory.Head];
            List<CharacterItemData> faceItems = humanoidCategoriesData[HumanoidEditorCategory.Face];
            List<CharacterItemData> bodyItems = humanoidCategoriesData[HumanoidEditorCategory.Body];
            List<CharacterItemData> expressionItems = humanoidCategoriesData[HumanoidEditorCategory.Expression];

            // Get item ids from set ups
            int headId = itemSetUps[(int)HumanoidEditorCategory.Head].itemId;
            int faceId = itemSetUps[(int)HumanoidEditorCategory.Face].itemId;
            int bodyId = itemSetUps[(int)HumanoidEditorCategory.Body].itemId;
            int expressionId = itemSetUps[(int)HumanoidEditorCategory.Expression].itemId;

            // Set up character data
            characterData.fullBodySprite = characterPreviews.fullBodySprite;
            characterData.thumbnailSprite = characterPreviews.thumbnailSprite;
            characterData.bodyType = characterToCreateBodyType;

            if (headItems.Count > 0)
            {
                // Content comes from the cache filled by OnUpdateHumanoidPart; the save button is
                // enabled only when no part fetch is pending.
                CharacterHeadItemData headItem = headItems.Find(item => item.id == headId) as CharacterHeadItemData;
                CharacterHeadContentData headContent = headsRetrieved.Find(content => content.id == headId);

                characterData.head = new AddressableContent<CharacterHeadContentData, CharacterHeadItemData>()
                {
                    itemReference = headRetrievers[characterToCreateBodyType].GetItemReference(headItems.IndexOf(headItem)),
                    item = headItem,
                    content = headContent
                };

                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.head.ItemReference);
                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.head.ContentReference);
            }

            if (faceItems.Count > 0)
            {
                CharacterFaceItemData faceItem = faceItems.Find(item => item.id == faceId) as CharacterFaceItemData;
                CharacterFaceContentData faceContent = facesRetrieved.Find(content => content.id == faceId);

                characterData.face = new AddressableContent<CharacterFaceContentData, CharacterFaceItemData>()
                {
                    itemReference = faceRetrievers[characterToCreateBodyType].GetItemReference(faceItems.IndexOf(faceItem)),
                    item = faceItem,
                    content = faceContent
                };

                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.face.ItemReference);
                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.face.ContentReference);
            }

            if (bodyItems.Count > 0)
            {
                CharacterBodyItemData bodyItem = bodyItems.Find(item => item.id == bodyId) as CharacterBodyItemData;
                CharacterBodyContentData bodyContent = bodiesRetrieved.Find(content => content.id == bodyId);

                characterData.body = new AddressableContent<CharacterBodyContentData, CharacterBodyItemData>()
                {
                    itemReference = bodyRetrievers[characterToCreateBodyType].GetItemReference(bodyItems.IndexOf(bodyItem)),
                    item = bodyItem,
                    content = bodyContent
                };

                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.body.ItemReference);
                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.body.ContentReference);
            }

            if (expressionItems.Count > 0)
            {
                CharacterExpressionItemData expressionItem = expressionItems.Find(item => item.id == expressionId) as CharacterExpressionItemData;
                CharacterExpressionContentData expressionContent = expressionsRetrieved.Find(content => content.id == expressionId);

                characterData.expression = new AddressableContent<CharacterExpressionContentData, CharacterExpressionItemData>()
                {
                    itemReference = expressionsRetriever.GetItemReference(expressionItems.IndexOf(expressionItem)),
                    item = expressionItem,
                    content = expressionContent
                };

                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.expression.ItemReference);
                Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.expression.ContentReference);
            }

            // Reading Value on a nullable colour throws if the view left the skin or head colour
            // unset, so both set-ups must carry one.
            characterData.skinColor = itemSetUps[(int)HumanoidEditorCategory.Skin].itemColor.Value;
            characterData.hairColor = itemSetUps[(int)HumanoidEditorCategory.Head].itemColor.Value;

            // WriteOutput must come before SaveStoryCharacter, whose success callback writes into
            // the output it builds.
            WriteOutput(characterData);
            SaveStoryCharacter(characterData, () => view.Finalize(GetCompleteEditionEndMessage()));
        }

        /// <summary>
        /// Builds or updates an object character from the previewed content. The item is found
        /// again in availableObjects by the same id, so its index there gives the retriever's item
        /// reference and its contentReference gives the object reference.
        /// </summary>
        private void OnSaveObjectCharacter(CharacterPreviews characterPreviews)
        {
            CharacterData characterData = isEditingPreviousCharacter ? addedCharacters[characterToAddIndex] : new CharacterData();
            ElementItemData objectItem = availableObjects.Find(item => item.id == objectCharacterPreviewed.id);

            characterData.bodyType = characterToCreateBodyType;
            characterData.fullBodySprite = characterPreviews.fullBodySprite;
            characterData.thumbnailSprite = characterPreviews.thumbnailSprite;

            // Id from item retrieved from availableObjects will be the same
            characterData.objectId = objectCharacterPreviewed.id;
            characterData.objectItemReference = objectsRetriever.GetItemReference(availableObjects.IndexOf(objectItem));
            characterData.objectReference = objectItem.contentReference;
            
            // The object's sound plays on saving, before the output is written and the server call
            // starts.
            view.PlayObjectCharacterSound(objectCharacterPreviewed.sound);
            WriteOutput(characterData);

            // Both references are registered as active before the server request is sent.
            Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.objectItemReference);
            Singleton<AddressableAssetsManager>.Instance.AddActiveReference(characterData.objectReference);

            SaveStoryCharacter(characterData, () => view.Finalize(GetCompleteEditionEndMessage()));
        }

        /// <summary>
        /// Opens newItemUrl through the opener created in the constructor.
        /// </summary>
        private void OpenNewItemUrl()
        {
            urlOpener.OpenUrl(newItemUrl);
        }

        /// <summary>
        /// The body type screen exits the editor, the two editor screens go through a confirmation
        /// first, and any other screen is ignored.
        /// </summary>
        private void OnReturn(CharacterEditorScreen currentScreen)
        {
            switch (currentScreen)
            {
                case CharacterEditorScreen.BodyType:
                    ExitEditor();
                    break;
                case CharacterEditorScreen.HumanoidEditor:
                case CharacterEditorScreen.ObjectEditor:
                    ReturnFromEditorScreen();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets to the no-choice marker so the body type screen starts over.
        /// </summary>
        private void OnChangeBodyType()
        {
            characterToCreateBodyType = BodyType.COUNT;
            view.ShowScreen(CharacterEditorScreen.BodyType);
        }

        /// <summary>
        /// The choice is recorded before dispatch, so a late response for an older choice of the
        /// same part no longer matches. Torso items use the body retriever and cache.
        /// </summary>
        private void OnUpdateHumanoidItem(CharacterItemData characterItem, Color? color)
        {
            lastHumanoidPartsChosenIds[characterItem.BodyPart] = characterItem.id;

            switch (characterItem.BodyPart)
            {
                case BodyPart.Head:
                    OnUpdateHumanoidPart(
                        BodyPart.Head, characterItem as CharacterHeadItemData, color,
                        headRetrievers[characterToCreateBodyType], headsRetrieved);
                    break;
                case BodyPart.Face:
                    OnUpdateHumanoidPart(
                        BodyPart.Face, characterItem as CharacterFaceItemData, color,
                        faceRetrievers[characterToCreateBodyType], facesRetrieved);
                    break;
                case BodyPart.Torso:
                    OnUpdateHumanoidPart(
                        BodyPart.Torso, characterItem as CharacterBodyItemData, color,
                        bodyRetrievers[characterToCreateBodyType], bodiesRetrieved);
                    break;
                case BodyPart.Expression:
                    OnUpdateHumanoidPart(
                        BodyPart.Expression, characterItem as CharacterExpressionItemData, color,
                        expressionsRetriever, expressionsRetrieved);
                    break;
            }
        }

        /// <summary>
        /// partsBeingRetrievedCount counts content fetches still in flight. Saving is allowed only
        /// once it reaches zero, which keeps a save from happening with content still missing. A
        /// failed fetch is taken off the count as well, but enables nothing.
        /// </summary>
        private void OnUpdateHumanoidPart<IT, CT>(BodyPart bodyPart, IT item, Color? color, 
            ContentRetriever<IT, CT> retriever, List<CT> contentRetrieved) where IT : ItemData where CT : ScriptableObject, ICharacterContent
        {
            // Cached content is matched by its Id against the selected item's id.
            CT contentAlreadyRetrieved = contentRetrieved.Find(c => c.Id == item.id);
            bool characterContentIsAvailable = contentAlreadyRetrieved != null;

            // Enabled only when this part is cached and no fetch is pending. Example: head A is
            // fetched and the count becomes 1; picking a cached face then keeps the button off
            // until A arrives and the count drops back to 0.
            view.SetSaveHumanoidButtonInteractable(characterContentIsAvailable && partsBeingRetrievedCount == 0); //Disable button when loading part content

            if (!characterContentIsAvailable)
            {
                partsBeingRetrievedCount++;

                retriever.GetContent(item.contentReference, (newContent) =>
                {
                    partsBeingRetrievedCount--;

                    if(!contentRetrieved.Contains(newContent))
                        contentRetrieved.Add(newContent);

                    // The content is cached in any case, but shown only if this part's latest
                    // choice is still the fetched item.
                    if (lastHumanoidPartsChosenIds[bodyPart] == newContent.Id)
                        view.UpdateHumanoidPreview(newContent, bodyPart, color);

                    if (partsBeingRetrievedCount == 0)
                        view.SetSaveHumanoidButtonInteractable(true);
                },
                () =>
                {
                    partsBeingRetrievedCount--;
                    view.ShowBodyPartsError();
                });
            }
            else
            {
                view.UpdateHumanoidPreview(contentAlreadyRetrieved, bodyPart, color);
            }
        }

        private void OnUpdateHumanoidSkinColor(Color color)
        {
            view.UpdateHumanoidSkinColor(color);
        }

        private void OnSelectRandomHumanoidCharacter()
        {
            view.RandomizeCharacter();
        }

        /// <summary>
        /// Picks a category from 0 up to but not including COUNT, then an index within that
        /// category's filtered list.
        /// </summary>
        private void OnSelectRandomObjectCharacter()
        {
            System.Random random = new System.Random();
            int randomCategoryIndex = random.Next(0, (int)ElementCategory.COUNT);
            List<ElementItemData> eligibleObjects = GetEligibleObjects((ElementCategory)randomCategoryIndex);
            int randomItemIndex = random.Next(0, eligibleObjects.Count);
            view.LoadAvailableObjects(eligibleObjects, randomCategoryIndex, randomItemIndex);
        }

        /// <summary>
        /// In single-sheet mode with the character already saved on the server, leaving deletes it,
        /// empties its slot, sets its id to -1 and turns single-sheet mode off in the output.
        /// Otherwise the input state is handed back unchanged.
        /// </summary>
        private void ExitEditor()
        {
            // Saved ids are positive: a new slot holds 0 and a slot cleared earlier holds -1.
            if (storyCharacters.isEditingSingleSheet && storyCharacters.storyCharactersIds[characterToAddIndex] > 0)
            {
                storySaver.DeleteStoryCharacter(storyCharacters.storyCharactersIds[characterToAddIndex], storyEdition.storyId, () =>
                {
                    int[] characterIds = storyCharacters.storyCharactersIds;

                    // nextSlotToAddIndex is the same slot as characterToAddIndex, which the
                    // constructor copied from it.
                    addedCharacters[storyCharacters.nextSlotToAddIndex] = null;
                    characterIds[storyCharacters.nextSlotToAddIndex] = -1;

                    StoryCharactersOutput = new StoryCharacters
                    {
                        addedCharacters = addedCharacters,
                        nextSlotToAddIndex = -1,
                        isEditingSingleSheet = false,
                        storyCharactersIds = characterIds,
                        phaseCharactersIdsPerStage = storyCharacters.phaseCharactersIdsPerStage
                    };

                    view.Finalize(CharacterEditorEndMessage.Returned);
                }, () =>
                {
                    // On failure nothing is cleared and the view is not finalized.
                    view.ShowRemoveCharacterError();
                });
            }
            else
            {
                StoryCharactersOutput = storyCharacters;
                view.Finalize(CharacterEditorEndMessage.Returned);
            }
        }

        /// <summary>
        /// A new character goes back to the body type screen after confirmation; an edited one can
        /// only be left, dropping its changes, through ExitEditor.
        /// </summary>
        private void ReturnFromEditorScreen()
        {
            if (!isEditingPreviousCharacter)
                view.ShowChangeBodyTypeConfirmation(OnChangeBodyType);
            else
                view.ShowLoseChangesConfirmation(ExitEditor);
        }
        #endregion
    }
}
