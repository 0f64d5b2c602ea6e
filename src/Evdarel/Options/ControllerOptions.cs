/*
 * Shows a confirmation dialog for resetting controller bindings. Cancel has no action, and OK
 * resets every ControllerMappingController active in the scene at that moment.
 */
using Rewired;
using Rewired.Data;
using UnityEngine;
using UnityEngine.Events;

namespace Evdarel.Options
{
	public class ControllerOptions : MonoListener
	{
		public CydaNix.UI.Dialogue.Announcer modal;
		
		public virtual void Awake () {
			RegisterGameState();
		}

		public void OnResetButton()
		{
			var modalData = new CydaNix.UI.Dialogue.ModalDialogueDetails();
			modalData.question = "MODAL_TEXT_QUESTION_RESETBINDINGS";
			modalData.button1Details = new CydaNix.UI.Dialogue.EventButtonDetails();
			modalData.button1Details.buttonTitle = "SNIPPET_TEXT_CANCEL";
			modalData.button1Details.action = null;
			modalData.button2Details = new CydaNix.UI.Dialogue.EventButtonDetails();
			modalData.button2Details.buttonTitle = "SNIPPET_TEXT_OK";
			modalData.button2Details.action = OnResetBindingsExec;
			modal.ShowModal(modalData);
		}

		private void OnResetBindingsExec()
		{
			// FindObjectsOfType returns only active objects, so mapping screens that are currently
			// inactive are not reset.
			foreach (ControllerMappingController mapping in FindObjectsOfType<ControllerMappingController>())
				mapping.ResetScreen();
		}
	}
}
