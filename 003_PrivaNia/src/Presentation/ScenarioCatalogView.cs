/*
 * Unity component behind the scenario catalog: it owns the serialized widgets, data assets and
 * error definitions, and turns clicks and menu selections into events the presenter subscribes to.
 * On initialization it builds the presenter with content retrievers over the serialized item lists
 * and the data held by the input assets. The presenter calls its public methods to fill the menu,
 * sync the type buttons, update the preview and raise errors through OnErrorThrown. On
 * finalization it copies the presenter's outputs back into the data assets, skipping any output
 * left null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PrivaNia.Common;
using System;
using UnityEngine.Events;
using System.Collections.Generic;

namespace PrivaNia.Presentation
{
    public class ScenarioCatalogView : View<ScenarioCatalogPresenter, ScenarioCatalogScreen, ScenarioCatalogEndMessage>, IThrowErrorView
    {
        public event Action<ScenarioType, int> OnScenarioTypeChanged;
        public event Action<ScenarioItemData> OnScenarioSelectionConfirmed;
        public event Action<ScenarioItemData> OnScenarioSelectionChanged;
        public event Action OnChooseRandomSelected;
        public event Action OnReturned;
        public event Action<ErrorData, string[]> OnErrorThrown;

        [Header("Scenario Catalog")]
        [SerializeField] private ItemSelectorMenu scenariosMenu = null;
        [SerializeField] private CategoryButtonGroup scenarioTypeButtonsGroup = null;
        [SerializeField] private Image scenarioPreview = null;
        [SerializeField] private TMP_Text scenarioNameText = null;
        [SerializeField] private Button selectScenarioButton = null;
        [SerializeField] private Button randomScenarioButton = null;
        [SerializeField] private Button returnButton = null;

        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private StageScenariosData stageScenariosData = null;
        [SerializeField] private StagesMusicData stagesMusicData = null;
        [SerializeField] private FoundWordsData foundWordsData = null;

        [Header("Error Data")]
        [SerializeField] private ErrorData getScenariosError = null;
        [SerializeField] private ErrorData getScenarioMusicError = null;

        [Header("Lists")]
        [SerializeField] private ScenarioItemsDataList scenarioItemsList = null;
        [SerializeField] private MusicItemsDataList musicItemsList = null;

        protected override void OnInitialize()
        {
            // The presenter receives the assets' data objects themselves, so in-place changes it
            // makes reach the assets even before finalization; foundWordsData is passed as the
            // asset itself.
            presenter = new ScenarioCatalogPresenter(this, new ContentRetriever<ScenarioItemData, ScenarioContentData>(scenarioItemsList),
                new ContentRetriever<MusicItemData, MusicContentData>(musicItemsList), storyEditionData.data, stageScenariosData.data, stagesMusicData.data, foundWordsData);
        }

        protected override void OnFinalize()
        {
            // A null output leaves that asset's data as it is.
            if (presenter.StageScenariosOutput != null)
                stageScenariosData.data = presenter.StageScenariosOutput;
            if (presenter.StagesMusicOutput != null)
                stagesMusicData.data = presenter.StagesMusicOutput;
        }

        protected override void OnStart()
        {
            // Subscriptions made here are removed in OnDestruction, one for one.
            selectScenarioButton.onClick.AddListener(OnSelectScenario);
            randomScenarioButton.onClick.AddListener(OnChooseRandomScenario);
            returnButton.onClick.AddListener(OnReturn);

            scenariosMenu.OnSelectionChanged += OnChangeScenarioSelection;
            scenarioTypeButtonsGroup.OnSelectionChanged += OnChangeScenarioType;
        }

        protected override void OnDestruction()
        {
            selectScenarioButton.onClick.RemoveListener(OnSelectScenario);
            randomScenarioButton.onClick.RemoveListener(OnChooseRandomScenario);
            returnButton.onClick.RemoveListener(OnReturn);

            scenariosMenu.OnSelectionChanged -= OnChangeScenarioSelection;
            scenarioTypeButtonsGroup.OnSelectionChanged -= OnChangeScenarioType;
        }

        /// <summary>
        /// The button group index is cast straight to ScenarioType, so the button order must match
        /// the enum values.
        /// </summary>
        private void OnChangeScenarioType(int typeIndex)
        {
            // With no current selection (index -1) the other list is loaded at its first item.
            OnScenarioTypeChanged?.Invoke((ScenarioType)typeIndex, Mathf.Max(scenariosMenu.CurrentSelectionIndex, 0));
        }

        private void OnSelectScenario()
        {
            // The as cast yields null when nothing is selected or the selection is not a scenario
            // item, and that null is passed on.
            OnScenarioSelectionConfirmed?.Invoke(scenariosMenu.CurrentSelection as ScenarioItemData);
        }

        private void OnChangeScenarioSelection(IMenuItemData itemData)
        {
            OnScenarioSelectionChanged?.Invoke(itemData as ScenarioItemData);
        }

        private void OnChooseRandomScenario()
        {
            OnChooseRandomSelected?.Invoke();
        }

        private void OnReturn()
        {
            OnReturned?.Invoke();
        }

        public void LoadScenarios(List<ScenarioItemData> scenariosData, int selectedIndex)
        {
            // Used when the type buttons already show the right type, so only the menu is
            // reloaded.
            scenariosMenu.LoadItems(scenariosData, selectedIndex);
        }

        public void LoadScenarios(List<ScenarioItemData> scenariosData, ScenarioType scenarioType, int selectedIndex)
        {
            // Moves the type button selection to the given type before the list is loaded, using
            // the enum value as the button index.
            scenarioTypeButtonsGroup.ChangeSelection((int)scenarioType, false);
            scenariosMenu.LoadItems(scenariosData, selectedIndex);
        }

        public void ChangeScenarioPreview(Sprite scenarioPreviewSprite, string scenarioName)
        {
            scenarioPreview.sprite = scenarioPreviewSprite;
            scenarioNameText.text = scenarioName;
        }

        public void ShowScenariosError()
        {
            // Both errors are raised with no format arguments; display is left to whoever handles
            // OnErrorThrown.
            OnErrorThrown?.Invoke(getScenariosError, null);
        }

        public void ShowScenarioMusicError()
        {
            OnErrorThrown?.Invoke(getScenarioMusicError, null);
        }
    }
}
