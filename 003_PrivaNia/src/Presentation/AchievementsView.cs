/*
 * Unity view for the achievements screen. Initialization creates the presenter, start wires the
 * return button and plays the background track named in the inspector, and destruction unwires the
 * button. A button click reaches the presenter only through the OnReturned event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
    public class AchievementsView : View<AchievementsPresenter, AchievementsScreen, AchievementsEndMessage>
    {
        [Header("Common")]
        [SerializeField] private Button returnButton = null;
        [Header("Music")]
        [SerializeField] private string musicName = "amb_introflutes";

        public event Action OnReturned;

        protected override void OnInitialize()
        {
            presenter = new AchievementsPresenter(this);
        }

        protected override void OnStart()
        {
            returnButton.onClick.AddListener(OnReturn);

            BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
        }

        protected override void OnDestruction()
        {
            returnButton.onClick.RemoveListener(OnReturn);
        }
        
        private void OnReturn()
        {
            OnReturned?.Invoke();
        }
    }
}
