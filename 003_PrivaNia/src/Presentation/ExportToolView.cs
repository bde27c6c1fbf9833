/*
 * Hosts the export tool view. It creates its presenter on initialize, then on start wires the
 * return button to OnReturned and initializes the character loader. Only the button listener is
 * removed on destruction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PrivaNia.Common;
using PrivaNia.CharacterExportTool;
using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
	public class ExportToolView : View<ExportToolPresenter, ExportToolScreen, ExportToolEndMessage>
	{
		public event Action OnReturned;

		[Header("Parts")]
		[SerializeField] private Button returnButton = null;
		[SerializeField] private ExportToolCharacterLoader characterLoader = null;

		protected override void OnInitialize()
		{
			presenter = new ExportToolPresenter(this);
		}

		protected override void OnStart()
		{
			returnButton.onClick.AddListener(OnReturn);
			characterLoader.Init();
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
