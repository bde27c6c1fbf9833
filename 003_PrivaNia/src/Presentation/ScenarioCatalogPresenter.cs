/*
 * Lets the player pick a scenario for the stage being edited and produces updated per-stage
 * scenario and music data. The constructor starts loading the scenario list. When the list
 * arrives, the stage's stored scenario is preselected within its type's list; otherwise the first
 * Day scenario is selected. View events drive type switching, preview updates and random picks.
 * Confirming fetches the scenario content and then the stage's music, and locks both in the
 * addressable asset manager. It then releases the stage's old scenario, fills the output
 * properties and finalizes the view, while returning hands the inputs back unchanged.
 */
using System;
using System.Collections.Generic;
using PrivaNia.Common;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Model;
using PrivaNia.DataHandling;
using UnityEngine;

namespace PrivaNia.Presentation
{
    public class ScenarioCatalogPresenter : Presenter<ScenarioCatalogView>
    {
        /// <summary>
        /// Input data supplied by the view's data assets; the per-stage arrays inside
        /// stageScenarios and stagesMusic are written to in place when a selection is confirmed.
        /// </summary>
        private readonly StoryEdition storyEdition = null;
        private readonly StageScenarios stageScenarios = null;
        private readonly StagesMusic stagesMusic = null;
        private readonly FoundWordsData foundWordsData = null;

        /// <summary>
        /// Retrievers for the scenario and music lists and their content; both are disposed along
        /// with the presenter.
        /// </summary>
        private ContentRetriever<ScenarioItemData, ScenarioContentData> scenariosRetriever = null;
        private ContentRetriever<MusicItemData, MusicContentData> musicRetriever = null;

        /// <summary>
        /// Results read by the view when it finalizes; they stay null until a selection is
        /// confirmed or the player returns.
        /// </summary>
        public StageScenarios StageScenariosOutput { get; private set; }
        public StagesMusic StagesMusicOutput { get; private set; }

        /// <summary>
        /// Starts empty and is replaced by the loaded list; every per-type filter works from it.
        /// </summary>
        private List<ScenarioItemData> availableScenarios = new List<ScenarioItemData>();

        public ScenarioCatalogPresenter(ScenarioCatalogView view, ContentRetriever<ScenarioItemData, ScenarioContentData> scenariosRetriever,
            ContentRetriever<MusicItemData, MusicContentData> musicRetriever, StoryEdition storyEdition, StageScenarios stageScenarios, StagesMusic stagesMusic, FoundWordsData foundWordsData) : base(view)
        {
            this.scenariosRetriever = scenariosRetriever;
            this.musicRetriever = musicRetriever;
            this.storyEdition = storyEdition;
            this.stageScenarios = stageScenarios;
            this.stagesMusic = stagesMusic;
            this.foundWordsData = foundWordsData;

            GetAvailableScenarios();
            SetInitialScreen();
        }

        protected override void OnDispose()
        {
            scenariosRetriever.Dispose();
            musicRetriever.Dispose();
        }

        protected override void AddViewListeners()
        {
            // Each subscription here has a matching removal in RemoveViewListeners.
            view.OnScenarioTypeChanged += OnChangeScenarioType;
            view.OnScenarioSelectionChanged += OnChangeScenarioSelection;
            view.OnChooseRandomSelected += OnSelectChooseRandomScenario;
            view.OnScenarioSelectionConfirmed += OnConfirmScenarioSelection;
            view.OnReturned += OnReturn;
        }

        protected override void RemoveViewListeners()
        {
            view.OnScenarioTypeChanged -= OnChangeScenarioType;
            view.OnScenarioSelectionChanged -= OnChangeScenarioSelection;
            view.OnChooseRandomSelected -= OnSelectChooseRandomScenario;
            view.OnScenarioSelectionConfirmed -= OnConfirmScenarioSelection;
            view.OnReturned -= OnReturn;
        }

        protected override void SetInitialScreen()
        {
            view.ShowScreen(ScenarioCatalogScreen.ScenarioCatalog);
        }

        private List<ScenarioItemData> GetEligibleScenarios(ScenarioType scenarioType)
        {
            // Filters by exact type and keeps the loaded order, so any index passed to the view
            // refers to this filtered list, not to availableScenarios.
            return availableScenarios?.FindAll(scenario => scenario.scenarioType == scenarioType);
        }

        private void GetAvailableScenarios()
        {
            view.ShowLoading();
            scenariosRetriever.GetItems((scenarioItems) =>
            {
                view.HideLoading();
                availableScenarios = scenarioItems;

                // If any scenario was previously added, select it
                int currentStageIndex = storyEdition.stageBeingEditedIndex;
                // The stage's stored scenario is matched by its ObjectId, with -1 meaning none;
                // for example, a stage holding ObjectId 7 selects the loaded item whose id is 7.
                bool editingScenarioExists = stageScenarios != null && stageScenarios.scenariosPerStage[currentStageIndex] != null;
                int scenarioId = editingScenarioExists ? stageScenarios.scenariosPerStage[currentStageIndex].ObjectId : -1;
                // If no loaded item has that id, Find returns null and the Day default is used.
                ScenarioItemData initialScenarioData = scenarioId != -1 ? availableScenarios.Find(scenario => scenario.id == scenarioId) : null;
                SelectInitialScenario(initialScenarioData);
            },
            () =>
            {
                view.HideLoading();
                view.ShowScenariosError();
            });
        }

        private void SelectInitialScenario(ScenarioItemData scenarioData)
        {
            ScenarioType scenarioType;
            List<ScenarioItemData> eligibleScenarios;
            int scenarioIndex;
            if (scenarioData != null)
            {
                scenarioType = scenarioData.scenarioType;
                eligibleScenarios = GetEligibleScenarios(scenarioType);
                // The position within the filtered list, so the menu highlights the stored
                // scenario.
                scenarioIndex = eligibleScenarios.FindIndex(scenario => scenario.id == scenarioData.id);
            }
            else
            {
                // Without a stored scenario, the Day list opens on its first item.
                scenarioType = ScenarioType.Day;
                eligibleScenarios = GetEligibleScenarios(scenarioType);
                scenarioIndex = 0;
            }

            view.LoadScenarios(eligibleScenarios, scenarioType, scenarioIndex);
        }

        private void GetScenarioForStage(ScenarioItemData scenarioItem, int stageIndex, Action<StageScenario> onFinished, Action onError)
        {
            view.ShowLoading();
            // Loading is shown for the content request and hidden on both success and failure.
            scenariosRetriever.GetContent(scenarioItem.contentReference, (scenarioContentData) => {
                view.HideLoading();
                // The item reference is looked up by the item's position in the full loaded list,
                // not in the filtered one.
                var scenarioContentObject = new AddressableContent<ScenarioContentData, ScenarioItemData> {
                    itemReference = scenariosRetriever.GetItemReference(availableScenarios.IndexOf(scenarioItem)),
                    content = scenarioContentData,
                    item = scenarioItem,
                };
                var addedScenarioData = new StageScenario {
                    contentObject = scenarioContentObject,
                };
                
                // Lock scenario item and content in memory
                AddressableAssetsManager.Instance.AddActiveReference(scenarioContentObject.ItemReference);
                AddressableAssetsManager.Instance.AddActiveReference(scenarioContentObject.ContentReference);

                onFinished?.Invoke(addedScenarioData);
            },
            () => {
                view.HideLoading();
                onError?.Invoke();
            });
        }

        private void GetMusicForStage(ScenarioContentData addedScenario, int stageIndex, Action<StageMusic> onFinished, Action onError)
        {
            // Music is fetched only when the stage has none; a stage that already has music keeps
            // it even when its scenario changes, and the callback then runs at once with no
            // loading shown.
            if (stagesMusic.musicPerStage[stageIndex] == null) {
                view.ShowLoading();
                // Two requests run in sequence, first the scenario's default music item and then
                // that item's content, and a failure in either hides loading and reports the
                // error.
                musicRetriever.GetItem(addedScenario.defaultMusicReference, (musicItem) => {
                    musicRetriever.GetContent(musicItem.contentReference, (musicContent) => {
                        view.HideLoading();
                        // The item reference is the scenario's default music reference, because
                        // this music is taken from the scenario.
                        var musicContentObject = new AddressableContent<MusicContentData, MusicItemData> {
                            itemReference = addedScenario.defaultMusicReference,
                            content = musicContent,
                            item = musicItem,
                        };
                        var addedMusic = new StageMusic {
                            contentObject = musicContentObject,
                        };

                        // Lock music item and content in memory
                        AddressableAssetsManager.Instance.AddActiveReference(musicContentObject.ItemReference);
                        AddressableAssetsManager.Instance.AddActiveReference(musicContentObject.ContentReference);

                        onFinished?.Invoke(addedMusic);
                    },
                    () => {
                        view.HideLoading();
                        onError?.Invoke();
                    });
                },
                () => {
                    view.HideLoading();
                    onError?.Invoke();
                });
            }
            else {
                onFinished?.Invoke(stagesMusic.musicPerStage[stageIndex]);
            }
        }

        private void OnChangeScenarioType(ScenarioType scenarioType, int currentSelectionIndex = 0)
        {
            List<ScenarioItemData> eligibleScenarios = GetEligibleScenarios(scenarioType);
            // Uses the overload without a type, so the type buttons that raised the event are left
            // as they are; the index carries over from the previous list.
            view.LoadScenarios(eligibleScenarios, currentSelectionIndex);
        }

        private void OnChangeScenarioSelection(ScenarioItemData scenarioData)
        {
            // Only updates the preview image and name; nothing is stored until confirmation.
            view.ChangeScenarioPreview(scenarioData.thumbnailSprite, scenarioData.name);
        }

        private void OnSelectChooseRandomScenario()
        {
            var randomNumberGenerator = new System.Random();
            // Next(0, 2) yields 0 or 1, so only the first two ScenarioType values can be drawn.
            var scenarioType = (ScenarioType)randomNumberGenerator.Next(0, 2);
            List<ScenarioItemData> eligibleScenarios = GetEligibleScenarios(scenarioType);
            // Picks an index within the filtered list; for an empty list, Next(0, 0) returns 0.
            int scenarioIndex = randomNumberGenerator.Next(0, eligibleScenarios.Count);
            view.LoadScenarios(eligibleScenarios, scenarioType, scenarioIndex);
        }

        private void OnConfirmScenarioSelection(ScenarioItemData scenarioItemData)
        {
            // Cache current data before getting new data
            StageScenario[] currentlyAddedScenarios = stageScenarios.scenariosPerStage;
            // These locals refer to the same arrays as the inputs, so the assignments below also
            // change stageScenarios and stagesMusic directly.
            StageMusic[] currentlyAddedMusic = stagesMusic.musicPerStage;
            int currentStageIndex = storyEdition.stageBeingEditedIndex;

            // Reset found words before the scenario they're found in is changed, otherwise the data could be outdated
            foundWordsData.Clear();

            // Scenario content is fetched first, then music chosen from it; outputs are set and
            // the view finalized only when both succeed, otherwise an error is shown and the
            // catalog stays open.
            GetScenarioForStage(scenarioItemData, currentStageIndex,
            (addedScenario) => {
                GetMusicForStage(addedScenario.contentObject.content, currentStageIndex, 
                (addedMusic) => {
                    // If previous scenario existed for stage, remove it from memory now after we got the new assets
                    if (currentlyAddedScenarios[currentStageIndex] != null) {
                        var assetsManager = AddressableAssetsManager.Instance;

                        assetsManager.AddReferenceToRemove(currentlyAddedScenarios[currentStageIndex].ItemReference);
                        assetsManager.AddReferenceToRemove(currentlyAddedScenarios[currentStageIndex].ContentReference);

                        assetsManager.ReleaseRemovedAssets();
                    }

                    currentlyAddedScenarios[currentStageIndex] = addedScenario;
                    currentlyAddedMusic[currentStageIndex] = addedMusic;

                    // A new wrapper is built around the updated scenario array, while the
                    // screenshot and camera arrays are carried over as they are.
                    StageScenariosOutput = new StageScenarios {
                        scenariosPerStage = currentlyAddedScenarios,
                        stageScreenshotsPerStage = stageScenarios.stageScreenshotsPerStage,
                        cameraPositionsPerStage = stageScenarios.cameraPositionsPerStage,
                    };

                    StagesMusicOutput = new StagesMusic {
                        musicPerStage = currentlyAddedMusic,
                    };

                    view.Finalize(ScenarioCatalogEndMessage.SelectedScenario);
                },
                () => {
                    // The scenario locked above is not used without its music, so it is let go.
                    var assetsManager = AddressableAssetsManager.Instance;
                    assetsManager.AddReferenceToRemove(addedScenario.ItemReference);
                    assetsManager.AddReferenceToRemove(addedScenario.ContentReference);
                    assetsManager.ReleaseRemovedAssets();
                    view.ShowScenarioMusicError();
                });
            },
            () => {
                // Nothing was locked when the scenario content failed, so only the error is shown.
                view.ShowScenariosError();
            });
        }

        private void OnReturn()
        {
            // The inputs are passed straight through, so the view's data assets get back the same
            // objects they supplied.
            StageScenariosOutput = stageScenarios;
            StagesMusicOutput = stagesMusic;
            view.Finalize(ScenarioCatalogEndMessage.Returned);
        }
    }
}
