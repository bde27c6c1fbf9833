/*
 * Presents the export tool screen. It shows the single ExportTool screen on construction and, when
 * the view reports a return, finalizes with the Returned end message. No other view events are
 * handled.
 */
using UnityEngine;
using PrivaNia.Communication;
using PrivaNia.Common;
using PrivaNia.Communication.Requests;
using PrivaNia.CharacterExportTool;

namespace PrivaNia.Presentation
{
	public class ExportToolPresenter : Presenter<ExportToolView>
	{
		public ExportToolPresenter(ExportToolView view) : base(view)
		{
			SetInitialScreen();
		}

		protected override void AddViewListeners()
		{
			view.OnReturned += OnReturn;
		}

		protected override void RemoveViewListeners()
		{
			view.OnReturned -= OnReturn;
		}

		protected override void SetInitialScreen()
		{
			view.ShowScreen(ExportToolScreen.ExportTool);
		}

		private void OnReturn()
		{
			view.Finalize(ExportToolEndMessage.Returned);
		}
	}
}
