/*
 * Drives the opening notification and the tutorial sequence of the immersive stage screen. Awake
 * pauses notifications and reads the stage index and user data to pick the start text and to
 * decide whether this is the first stage and whether tutorials should run. Start subscribes to
 * tutorial and view events under those same flags and shows the big start notification once.
 * Dismissing it either opens the right menu and story popup or resumes notifications. Finishing
 * "Tutorial Mi Historia" chains into "Tutorial General", and its end resumes notifications.
 * OnDestroy undoes the subscriptions under the same conditions and clears queued audio and
 * notifications.
 */
using PrivaNia.Audio;
using PrivaNia.Common;
using PrivaNia.DataHandling;
using PrivaNia.ImmersiveStage.Tutorial;
using PrivaNia.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    public class ImmersiveStageTutorialTrigger : MonoBehaviour
    {
        [SerializeField] private TutorialControls tutorialControls = null;
        [SerializeField] private TutorialStateData bigNotificationState = null;
        [SerializeField] private ImmersiveStageView view = null;

        [SerializeField] Button bigNotificationDismissButton = null;
        [SerializeField] TMP_Text bitNotificationText = null;

        [Header("Input Data")]
        [SerializeField] private StoryEditionData storyEditionData = null;
        [SerializeField] private UserData userData = null;
        /// <summary>
        /// Indexed by the stage being edited, so it needs one entry for each stage index that can
        /// occur.
        /// </summary>
        [SerializeField] HelpData[] stageStartTexts = null;

        /// <summary>
        /// Both flags are set only in Awake and read in Start and OnDestroy, which keeps each
        /// subscription paired with its unsubscription.
        /// </summary>
        bool firstStage = true;
        bool shouldShowTutorials = true;

        private void Awake()
        {
            NotificationManager.instance.PauseNotifications();

            // When story edition data is missing, SetText is not called and firstStage stays true.
            if (storyEditionData != null && storyEditionData.data != null)
            {
                bitNotificationText.SetText(stageStartTexts[storyEditionData.data.stageBeingEditedIndex].text);
                if (storyEditionData.data.stageBeingEditedIndex > 0)
                {
                    firstStage = false;
                }
            }
            // Tutorials are turned off only when user data exists and says this is not the first
            // story.
            if (userData != null && userData.data != null)
            {
                if (!userData.data.isFirstStory)
                {
                    shouldShowTutorials = false;
                }
            }
        }

        private void Start()
        {
            if(shouldShowTutorials)
                tutorialControls.OnFinishTutorial += OnFinishTutorial;
            bigNotificationDismissButton.onClick.AddListener(OnDismissBigNotification);

            if (firstStage && shouldShowTutorials)
                AddViewListeners();

            // Once Completed is set, later Start calls skip the notification and its voice-over
            // and resume notifications at once.
            if (bigNotificationState.Completed)
            {
                HideBigNotification();
                NotificationManager.instance.ResumeNotifications();
            }
            else
            {
                AudioSourceSFX.Instance.PlaySFXLocutionQueue(stageStartTexts[storyEditionData.data.stageBeingEditedIndex].audio);
                ShowBigNotification();
                bigNotificationState.Completed = true;;
            }
        }

        private void OnDestroy()
        {
            if (shouldShowTutorials)
                tutorialControls.OnFinishTutorial -= OnFinishTutorial;
            bigNotificationDismissButton.onClick.RemoveListener(OnDismissBigNotification);

            if (firstStage && shouldShowTutorials)
                RemoveViewListeners();

            AudioSourceSFX.Instance.ForceStopSFXLocutionQueue();
            NotificationManager.instance.RemoveAllNotifications();
        }

        void AddViewListeners()
        {
            view.OnLeftMenuToggled += ShowTutorialEdit;
            view.OnRightMenuToggled += ShowTutorialMyStory;
            view.OnOpenCharactersSelected += ShowTutorialEditCharacters;
            view.SpriteSelector.OnCharacterSelected += ShowTutorialCharacter;
        }

        void RemoveViewListeners()
        {
            view.OnLeftMenuToggled -= ShowTutorialEdit;
            view.OnRightMenuToggled -= ShowTutorialMyStory;
            view.OnOpenCharactersSelected -= ShowTutorialEditCharacters;
            view.SpriteSelector.OnCharacterSelected -= ShowTutorialCharacter;
        }

        private void ShowBigNotification()
        {
            bigNotificationDismissButton.gameObject.SetActive(true);
        }

        private void HideBigNotification()
        {
            bigNotificationDismissButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Notifications stay paused only when tutorials are about to run on the first stage; in
        /// every other case dismissing resumes them.
        /// </summary>
        private void OnDismissBigNotification()
        {
            HideBigNotification();
            if (firstStage)
            {
                if (shouldShowTutorials)
                    view.ShowRightMenuAndStoryPopup();
                else
                    NotificationManager.instance.ResumeNotifications();
            }
            else
            {
                NotificationManager.instance.ResumeNotifications();
            }
        }

        /// <summary>
        /// Names are matched by exact string, so they must equal the names set on the Tutorial
        /// components. Finishing the story tutorial closes its popup and starts the general one,
        /// and finishing the general one resumes notifications.
        /// </summary>
        private void OnFinishTutorial(string tutorialName)
        {
            if (tutorialName == "Tutorial Mi Historia")
            {
                view.CloseRightMenuAndStoryPopup();
                ShowTutorialGeneral();
            }
            else if (tutorialName == "Tutorial General")
            {
                NotificationManager.instance.ResumeNotifications();
            }
        }

        private void ShowTutorialGeneral()
        {
            tutorialControls.ActivateTutorial("Tutorial General");
        }

        /// <summary>
        /// Toggle events pass the new state, so the tutorial is requested only when the menu opens.
        /// TutorialControls ignores the request if that tutorial is completed or another one is
        /// running.
        /// </summary>
        private void ShowTutorialEdit(bool isOn)
        {
            if (isOn)
            {
                tutorialControls.ActivateTutorial("Tutorial Editar");
            }
        }

        private void ShowTutorialEditCharacters()
        {
            tutorialControls.ActivateTutorial("Tutorial Editar Personaje");
        }

        private void ShowTutorialMyStory(bool isOn)
        {
            if (isOn)
            {
                tutorialControls.ActivateTutorial("Tutorial Mi Historia");
            }
        }

        private void ShowTutorialCharacter()
        {
            tutorialControls.ActivateTutorial("Tutorial Personaje");
        }
    }
}
