/*
 * Lets the user pick a stage element from a catalog and adds it to the stage being edited. The
 * constructor asks the retriever for the item list. When the list arrives, it either reselects the
 * element recorded as added through changes or picks a random category and item. Choosing an item
 * fetches its content once, caches it by id, and previews it only if it is still the latest
 * choice. Confirming appends the element or replaces the stage's first element, registers its
 * references with the addressable assets manager, and stores a new StageElements in
 * StageElementsOutput before finalizing the view.
 */
using PrivaNia.Common;
using UnityEngine;
using System.Collections.Generic;

namespace PrivaNia.Presentation
{
    public class ElementCatalogPresenter : Presenter<ElementCatalogView>
    {
        // Output
        public StageElements StageElementsOutput { get; private set; }

        // Model
        private readonly ContentRetriever<ElementItemData, ElementContentData> elementsRetriever;
        /// <summary>
        /// Cache of fetched contents, looked up by id, so a reselected item needs no second
        /// request.
        /// </summary>
        private List<ElementContentData> elementsContentRetrieved = new List<ElementContentData>();
        /// <summary>
        /// Replaced by the retriever's list on success. Until then it is empty, so
        /// GetEligibleElements returns no elements.
        /// </summary>
        private List<ElementItemData> availableElements = new List<ElementItemData>();

        private readonly StoryEdition storyEdition;
        private readonly StageElements stageElements;

        /// <summary>
        /// The content shown last. Confirmation uses it for the sound and for the stored content.
        /// </summary>
        private ElementContentData elementPreviewed;
        /// <summary>
        /// Id of the most recent selection, used to ignore content that arrives for an earlier
        /// choice.
        /// </summary>
        private int lastElementChosenId;

        private IUrlOpener urlOpener = null;
        const string newItemUrl = "http://www.contest-site.example/concurso";

        #region Constructor & Destructor Methods
        public ElementCatalogPresenter(ElementCatalogView view, ContentRetriever<ElementItemData, ElementContentData> elementsRetriever,
                                       StoryEdition storyEdition, StageElements stageElements) : base(view)
        {
            this.elementsRetriever = elementsRetriever;
            this.storyEdition = storyEdition;
            this.stageElements = stageElements;

            urlOpener = UrlOpenerCreator.Create();

            // The item request starts before the initial screen is set, and the loading indicator
            // is shown while it runs.
            GetAvailableElements();
            SetInitialScreen();
        }

        protected override void OnDispose()
        {
            // Frees the retriever along with the presenter.
            elementsRetriever.Dispose();
        }
        #endregion

        #region Abstract Methods
        protected override void AddViewListeners()
        {
            view.OnElementCategoryChanged += OnChangeElementsCategory;
            view.OnElementSelectionChanged += OnChangeElementSelection;
            view.OnRandomElementSelected += OnSelectRandomElement;
            view.OnElementSelectionConfirmed += OnConfirmElementSelection;
            view.OnReturned += OnReturn;
            view.OnNewItemInfoSelected += OpenNewItemUrl;
        }

        protected override void RemoveViewListeners()
        {
            view.OnElementCategoryChanged -= OnChangeElementsCategory;
            view.OnElementSelectionChanged -= OnChangeElementSelection;
            view.OnRandomElementSelected -= OnSelectRandomElement;
            view.OnElementSelectionConfirmed -= OnConfirmElementSelection;
            view.OnReturned -= OnReturn;
            view.OnNewItemInfoSelected -= OpenNewItemUrl;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(ElementCatalogScreen.ElementCatalog);
        }
        #endregion

        #region Private Methods
        List<ElementItemData> GetEligibleElements(ElementCategory elementCategory)
        {
            return availableElements.FindAll(element => element.category == elementCategory);
        }
        #endregion

        #region Retrieval Methods
        void GetAvailableElements()
        {
            // The select button stays disabled until content for a selected item has been fetched.
            view.SetSelectElementButtonInteractable(false);
            view.ShowLoading();

            elementsRetriever.GetItems(
            (List<ElementItemData> elementItems) =>
            {
                view.HideLoading();
                availableElements = elementItems;

                // The stage's previous pick is restored only when an element exists and the stage
                // is flagged to replace its first element. In every other case the catalog opens
                // on a random choice.
                if (stageElements.elementAddedThroughChanges != null && stageElements.shouldReplaceFirstElement)
                {
                    LoadPreviousElement();
                }
                else
                {
                    OnSelectRandomElement();
                }
            },
            () =>
            {
                view.HideLoading();
                view.ShowElementsError();
            });
        }

        void LoadPreviousElement()
        {
            var stageElement = stageElements.elementAddedThroughChanges;
            ElementCategory elementCategory = stageElement.contentObject.item.category;
            var eligibleElements = GetEligibleElements(elementCategory);
            // Matches item ids against the stored content's id. If nothing matches the index is
            // -1, and that value goes to the view unchanged.
            int previousElementIndex = eligibleElements.FindIndex(item => item.id == stageElement.contentObject.content.id);
            view.LoadElements(eligibleElements, elementCategory, previousElementIndex);
        }

        void UpdatePreviewedElement(ElementContentData elementContentData, string elementName)
        {
            elementPreviewed = elementContentData;
            if (elementPreviewed)
                view.ChangeElementInPreview(elementName, elementPreviewed.fullSprite, elementPreviewed.sound);
        }
        #endregion

        #region Listening Methods
        void OnChangeElementsCategory(ElementCategory elementCategory)
        {
            var eligibleElements = GetEligibleElements(elementCategory);
            view.LoadElements(eligibleElements, elementCategory, 0);
        }

        void OnChangeElementSelection(ElementItemData elementItem)
        {
            ElementContentData elementContent = elementsContentRetrieved.Find(content => content.id == elementItem.id);
            bool isElementContentAlreadyRetrieved = elementContent != null;

            lastElementChosenId = elementItem.id;
            view.SetSelectElementButtonInteractable(isElementContentAlreadyRetrieved);

            // Already cached content is previewed at once. Otherwise the button stays disabled
            // until the fetch returns.
            if (!isElementContentAlreadyRetrieved)
            {   // en caso de que todavía no se haya recuperado el contenido, lo recupero, lo almaceno y le cambio el contenido al elemento
                elementsRetriever.GetContent(
                    elementItem.contentReference,
                    (ElementContentData retrievedContent) =>
                    {
                        // The Contains check keeps duplicates out of the cache when two requests
                        // for the same item both complete.
                        if (!elementsContentRetrieved.Contains(retrievedContent))
                            elementsContentRetrieved.Add(retrievedContent);

                        // Example: the user picks A and then B before A's content arrives.
                        // lastElementChosenId now holds B, so A's content is cached but not
                        // previewed, and the button stays disabled until B's content arrives.
                        if (lastElementChosenId == elementItem.id)
                        {
                            UpdatePreviewedElement(retrievedContent, elementItem.name);
                            view.SetSelectElementButtonInteractable();
                        }
                    },
                    () => { view.ShowElementsError(); }
                );
            }
            else
            {
                UpdatePreviewedElement(elementContent, elementItem.name);
            }
        }

        void OnSelectRandomElement()
        {
            System.Random random = new System.Random();
            // Random.Next excludes its upper bound, so the category index runs from 0 to COUNT-1.
            // For example, a COUNT of 4 gives values 0 to 3.
            ElementCategory elementCategory = (ElementCategory)random.Next(0, (int)ElementCategory.COUNT);
            var eligibleElements = GetEligibleElements(elementCategory);
            // An empty category gives Next(0, 0), which returns 0.
            int randomIndex = random.Next(0, eligibleElements.Count);
            view.LoadElements(eligibleElements, elementCategory, randomIndex);
        }

        void OnConfirmElementSelection(ElementItemData elementItem)
        {
            var elementsPerStageList = stageElements.elementsPerStage;
            int selectedStageIndex = storyEdition.stageBeingEditedIndex;

            // Plays the sound of the last previewed content, not a sound looked up from
            // elementItem.
            view.PlayElementSound(elementPreviewed.sound);

            // The stage's list is created on first use.
            if (elementsPerStageList[selectedStageIndex] == null)
                elementsPerStageList[selectedStageIndex] = new List<StageElement>();

            // The item reference comes from the item's position in availableElements. The element
            // is placed at nextElementPositionX with y and z set to 0.
            var newElement = new StageElement
            {
                contentObject = new AddressableContent<ElementContentData, ElementItemData>
                {
                    itemReference = elementsRetriever.GetItemReference(availableElements.IndexOf(elementItem)),
                    content = elementPreviewed,
                    item = elementItem
                },
                Position = new Vector3(stageElements.nextElementPositionX, 0, 0)
            };

            // Replacement happens only if the stage already has an element. The old first
            // element's content reference is queued for removal and released at once before it is
            // overwritten.
            if(stageElements.shouldReplaceFirstElement && stageElements.elementsPerStage[selectedStageIndex].Count > 0) // si hay que cambiar el primer elemento de la Stage
            {
                var addressableAssetsManager = Singleton<AddressableAssetsManager>.Instance;
                var previousFirstElement = elementsPerStageList[selectedStageIndex][0]; // libero el anterior primer elemento
                addressableAssetsManager.AddReferenceToRemove(previousFirstElement.ContentReference);
                addressableAssetsManager.ReleaseRemovedAssets();
                
                elementsPerStageList[selectedStageIndex][0] = newElement;
            }
            else
            {
                elementsPerStageList[selectedStageIndex].Add(newElement);
            }
            
            // Both references of the new element are registered as in use with the assets manager.
            Singleton<AddressableAssetsManager>.Instance.AddActiveReference(newElement.ItemReference);
            Singleton<AddressableAssetsManager>.Instance.AddActiveReference(newElement.ContentReference);
            
            // The output reuses the same per-stage lists, and the replace flag is reset to false.
            StageElementsOutput = new StageElements
            {
                elementsPerStage = elementsPerStageList,
                elementAddedThroughChanges = newElement,
                shouldReplaceFirstElement = false
            };
            view.Finalize(ElementCatalogEndMessage.AddedElement);
        }

        void OnReturn()
        {
            // Returning passes the input through unchanged.
            StageElementsOutput = stageElements;
            view.Finalize(ElementCatalogEndMessage.Returned);
        }

        void OpenNewItemUrl()
        {
            urlOpener.OpenUrl(newItemUrl);
        }
        #endregion
    }
}
