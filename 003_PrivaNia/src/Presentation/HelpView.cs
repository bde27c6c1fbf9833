/*
 * Builds a help screen with one tab per story stage, each holding a scrolling list of help
 * messages, plus video thumbnails that start streamed playback when selected. OnInitialize creates
 * the presenter from the story edition data. OnStart wires the return button, thumbnails, tab
 * toggles and playback errors, then fills thumbnails, tab titles and messages, and finally selects
 * the tab of the stage being edited. OnDestruction removes the same subscriptions. The tab arrays
 * are read by stage index in parallel, so they must share order and length.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using TMPro;
using Fentetor.MouseCursor;
using PrivaNia.UI;

namespace PrivaNia.Presentation {
	public class HelpView : View<HelpPresenter, HelpScreen, HelpEndMessage>, IThrowErrorView {

		#region Private variables

		#region Buttons

		[Header("Help")]
		[SerializeField] private Toggle[] tabs = new Toggle[StoryData.StagesCount];
		[SerializeField] private TabModifier[] tabsModifiers = new TabModifier[StoryData.StagesCount];
		[SerializeField] private ScrollRect[] tabsPanels = new ScrollRect[StoryData.StagesCount];
		[SerializeField] private TMP_Text[] tabTitles = new TMP_Text[StoryData.StagesCount];
		[SerializeField] private MouseCursorChanger[] mouseCursorChanger = new MouseCursorChanger[StoryData.StagesCount];
		[SerializeField] private Button returnButton = null;
		[SerializeField] private VideoPlayerController videoPlayerController = null;
		/// <summary>
		/// Paired by index with videoThumbnailsData in SetupVideoThumbnails.
		/// </summary>
		[SerializeField] private VideoThumbnail[] videoThumbnails = null;

		#endregion

		#region Input and Output data

		[Header("Input & Output Data")]
		[SerializeField] private StoryEditionData storyEditionData = null;
		#endregion

		#region Error Data

		[Header("Error Data")]
		[SerializeField] private ErrorData videoPlaybackError = null;

		#endregion

		#region Other data

		[Header("Other Data")]
		[SerializeField] private StagesInfoData stagesInfoData = null;
		[SerializeField] private GameObject helpMessagePrefab = null;
		[SerializeField] private HelpData[] helpDatas = null;
		[SerializeField] private VideoThumbnailData[] videoThumbnailsData = null;

		private AssetReference videoClipReference = null;
		#endregion



		#endregion

		#region Ciclo de vida
		#region Inicialización
		protected override void OnInitialize() {
			presenter = new HelpPresenter(this, storyEditionData.data);
		}

		#endregion

		#region Comienzo y destrucción

		protected override void OnStart() {
			returnButton.onClick.AddListener(OnReturn);
			videoPlayerController.OnPlaybackError += OnPlaybackError;

			for (int i = 0; i < videoThumbnails.Length; i++) {
				videoThumbnails[i].OnSelected += SelectThumbnail;
			}

			for (int i = 0; i < tabs.Length; i++)
				tabs[i].onValueChanged.AddListener(ShowMessagesPanel);

			SetupVideoThumbnails();
			SetTabTitles();
			AddMessages();

			// Without edition data, no tab is selected or unlocked here.
			if ( storyEditionData != null && storyEditionData.data != null)
				SetActiveTab(storyEditionData.data.stageBeingEditedIndex);
		}

		protected override void OnDestruction() {
			returnButton.onClick.RemoveListener(OnReturn);
			videoPlayerController.OnPlaybackError -= OnPlaybackError;

			for (int i = 0; i < videoThumbnails.Length; i++) {
				videoThumbnails[i].OnSelected -= SelectThumbnail;
			}

			for (int i = 0; i < tabs.Length; i++)
				tabs[i].onValueChanged.RemoveListener(ShowMessagesPanel);

			if (videoClipReference != null)
				videoClipReference.ReleaseAsset();
		}

		#endregion
		#endregion

		#region Delegates de los botones
		private void OnReturn() {
			OnReturned?.Invoke();
		}

		public void SetTabTitles() {
			for (int i = 0; i < tabTitles.Length; i++)
				tabTitles[i].text = stagesInfoData.stageTitles[i];
		}

		public void SetActiveTab(int tabIndex) {
			// Indexes outside the tabs array only log a warning and leave the tabs unchanged.
			if (tabIndex < 0 || tabIndex >= tabs.Length) {
				Debug.LogWarning("An incorrect tab index was tried to be set.", gameObject);
				return;
			}

			// Tabs up to and including the active one stay clickable. For example, tabIndex 1
			// unlocks tabs 0 and 1 and locks tab 2 and its cursor changer.
			for (int i = 0; i < StoryData.StagesCount; i++) {
				tabs[i].interactable = i <= tabIndex;
				mouseCursorChanger[i].enabled = i <= tabIndex;
			}

			// The toggles change without notifying listeners, so ShowMessagesPanel does not run.
			// The panels are switched explicitly below.
			foreach (Toggle tab in tabs) {
				tab.SetIsOnWithoutNotify(false);
			}

			tabs[tabIndex].SetIsOnWithoutNotify(true);

			foreach (TabModifier tabModifier in tabsModifiers) {
				tabModifier.TurnOff();
			}
			tabsModifiers[tabIndex].TurnOn();

			foreach (ScrollRect scrollContent in tabsPanels) {
				scrollContent.gameObject.SetActive(false);
			}
			tabsPanels[tabIndex].gameObject.SetActive(true);
		}

		/// <summary>
		/// The flag is ignored. Every panel is recomputed from the current toggle states, so the
		/// result is the same whichever toggle fired.
		/// </summary>
		private void ShowMessagesPanel(bool isSelected) {
			for (int i = 0; i < tabs.Length; i++) {
				tabsPanels[i].gameObject.SetActive(tabs[i].isOn);
			}
		}

		public void SetupVideoThumbnails() {
			// On a length mismatch, no thumbnail receives a title or image.
			if (videoThumbnails.Length != videoThumbnailsData.Length) {
				Debug.LogWarning("Length of video thumbnails and data do not match", gameObject);
				return;
			}

			for (int i = 0; i < videoThumbnailsData.Length; i++) {
				videoThumbnails[i].SetTitle(videoThumbnailsData[i].title);
				videoThumbnails[i].SetThumbnail(videoThumbnailsData[i].thumbnail);
			}
		}

		public void AddMessages() {
			foreach(HelpData helpData in helpDatas) {
				// A message is listed if it shows from the start or has been unlocked.
				// helpData.stage picks the tab panel, so it must be a valid panel index.
				if (helpData.shouldAppearOnListFromStart == true) {
					AddMessage(tabsPanels[helpData.stage], helpData);
				} else {
					if (helpData.unlocked == true)
						AddMessage(tabsPanels[helpData.stage], helpData);
				}
			}
		}

		private void AddMessage(ScrollRect scrollRect, HelpData helpData) {
			GameObject nextHelpMessage = Instantiate(helpMessagePrefab, scrollRect.content.transform);
			HelpMessageContainer helpMessageContainer = nextHelpMessage.GetComponent<HelpMessageContainer>();
			helpMessageContainer.SetData(helpData.title, helpData.text, helpData.audio);
		}

		private void SelectThumbnail(VideoThumbnail thumbnail) {
			// Thumbnails are matched to their data by title text, and the first entry with an
			// equal title wins.
			VideoThumbnailData videoThumbnailData = Array.Find<VideoThumbnailData>(videoThumbnailsData, 
				data => data.title == thumbnail.GetTitle());

			PlayVideo(videoThumbnailData);
		}

		private void PlayVideo(VideoThumbnailData videoThumbnailData) {
			VideoData videoData = videoThumbnailData.videoData;
			string videoStreamingUrl = videoData.GetVideoUrlForCurrentPlatform();

			// In the editor, the path is rooted at the project's StreamingAssetsDynamic folder; in
			// builds, at streamingAssetsPath. For example, dataPath ".../Assets" gives
			// ".../Assets/StreamingAssetsDynamic/Standalone/" followed by the platform URL.
			string streamingAssets = Application.isEditor ?
				Application.dataPath + "/StreamingAssetsDynamic" :
				Application.streamingAssetsPath;
			videoPlayerController.SetUpVideo(streamingAssets + "/Standalone/" + videoStreamingUrl, null, true);
		}

		private void OnPlaybackError() {
			// Passes no format arguments along with the error data.
			OnErrorThrown?.Invoke(videoPlaybackError, null);
		}

		#endregion

		#region View Events
		public event Action OnReturned;
		public event Action<ErrorData, string[]> OnErrorThrown;
		#endregion

	}
}
