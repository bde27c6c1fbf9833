using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
    /// <summary>
    /// View for the music selection screen, where the player sets his story's music
    /// </summary>
    public class MusicCatalogView : View<MusicCatalogPresenter, MusicCatalogScreen, MusicCatalogEndMessage>, IThrowErrorView
    {
        #region Event handling

        /// <summary>
        /// React when the selected music option changes
        /// </summary>
        public event Action<MusicItemData> OnMusicSelectionChanged;
        /// <summary>
        /// React when the coach confirms the music selection
        /// </summary>
        public event Action<MusicItemData> OnConfirmMusicSelected;
        /// <summary>
        /// React when the coach returns from the music catalog without selecting music
        /// </summary>
        public event Action OnReturned;

        /// <summary>
        /// This event is invoked to throw an error
        /// </summary>
        public event Action<ErrorData, string[]> OnErrorThrown;

        #endregion

        #region Inspector data

        /// <summary>
        /// Selectable music options
        /// </summary>
        [Header("Music Catalog")]
        [SerializeField] private ItemSelectorMenu musicMenu = null;
        /// <summary>
        /// Button to confirm selection of current music option and return
        /// </summary>
        [SerializeField] private Button selectMusicButton = null;
        /// <summary>
        /// Button to change to a random music option
        /// </summary>
        [SerializeField] private Button randomMusicButton = null;
        /// <summary>
        /// Button to return without selecting music
        /// </summary>
        [SerializeField] private Button returnButton = null;

        /// <summary>
        /// Story data of the story being edited
        /// </summary>
        [Header("Input & Output Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        /// <summary>
        /// Music of the current story's stages
        /// </summary>
        [SerializeField] private StagesMusicData stagesMusicData = null;

        /// <summary>
        /// Error data shown when the music can't be retrieved
        /// </summary>
        [Header("Error Data")]
        [SerializeField] private ErrorData getMusicError = null;

        /// <summary>
        /// List of available musics
        /// </summary>
        [Header("Lists")]
        [SerializeField] private MusicItemsDataList musicItemsList = null;

        #endregion

        /// <summary>
        /// This is set only by the first PlayMusic, so returning before any preview cross-fades to
        /// whatever value it still holds.
        /// </summary>
        private AudioClip previousAmbient;
        private bool wasPreviousAmbientSaved;

        protected override void OnInitialize()
        {
            // The presenter receives the story and stage data from the inspector assets, so both
            // must be assigned before this runs.
            presenter = new MusicCatalogPresenter(this, new ContentRetriever<MusicItemData, MusicContentData>(musicItemsList), storyEditionData.data, stagesMusicData.data);
        }

        protected override void OnFinalize()
        {
            // A null output means nothing was confirmed, and the stage music asset is left as it
            // was.
            if(presenter.StagesMusicOutput != null)
                stagesMusicData.data = presenter.StagesMusicOutput;
        }

        protected override void OnStart()
        {
            //Add button listener
            selectMusicButton.onClick.AddListener(OnConfirmMusicSelection);
            randomMusicButton.onClick.AddListener(OnChooseRandomMusic);
            returnButton.onClick.AddListener(OnReturn);

            //Listen to selection changes
            musicMenu.OnSelectionChanged += OnChangeMusicSelection;
        }

        protected override void OnDestruction()
        {
            //Remove button listener
            selectMusicButton.onClick.RemoveListener(OnConfirmMusicSelection);
            randomMusicButton.onClick.RemoveListener(OnChooseRandomMusic);
            returnButton.onClick.RemoveListener(OnReturn);

            //Stop listening to selection changes
            musicMenu.OnSelectionChanged -= OnChangeMusicSelection;
        }


        private void OnChooseRandomMusic()
        {
            // The int overload excludes the max, so with 3 items the result is 0, 1 or 2.
            int randomIndex = UnityEngine.Random.Range(0, musicMenu.ItemsDataCount);

            musicMenu.SetCurrentlySelected(randomIndex);
        }

        private void OnChangeMusicSelection(IMenuItemData menuItemData)
        {
            // A selected item that is not MusicItemData is passed on as null.
            OnMusicSelectionChanged?.Invoke(menuItemData as MusicItemData);
        }

        private void OnConfirmMusicSelection()
        {
            OnConfirmMusicSelected?.Invoke(musicMenu.CurrentSelection as MusicItemData);
        }

        private void OnReturn()
        {
            // This restores the ambient sound from before the preview, so returning leaves the
            // scene sound unchanged.
            AmbientSoundSceneManager.sceneInstance.PlayAmbientSoundWithCrossFade(previousAmbient);
            OnReturned?.Invoke();
        }

        public void LoadMusic(List<MusicItemData> musicData)
        {
            // Loading selects index 0 first, which makes that item the initial selection.
            musicMenu.LoadItems(musicData, 0);
        }

        public void PlayMusic(AudioClip audioClip)
        {
            //We save the previous ambient music, so if the coach doesn't choose a music, it remains unaltered
            //Only the first preview saves it, since later ones would save the track previewed before
            if (!wasPreviousAmbientSaved)
            {
                previousAmbient = AmbientSoundSceneManager.sceneInstance.GetCurrentAmbient();
                wasPreviousAmbientSaved = true;
            }

            AmbientSoundSceneManager.sceneInstance.PlayAmbientSound(audioClip);
        }

        public void SetSelectMusicButtonInteractable(bool interactable = true) => selectMusicButton.interactable = interactable;

        public void ShowMusicError()
        {
            // No extra arguments are passed to the error.
            OnErrorThrown?.Invoke(getMusicError, null);
        }
    }
}
