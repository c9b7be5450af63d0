/*
 * Runs a step that waits for the craft screen to open. Enter disables the buttons that are not
 * needed and highlights Craft. One frame later it adds a CanvasGroup to the SimpleUI root and
 * shows a one-off mentor message. Dismissing that message opens the crafting intro dialog, and
 * each close of the intro starts a 40-second timer that shows it again. Execute moves to CraftAxe
 * when a CraftView exists and is active in the hierarchy; Exit clears the gesture, highlight and
 * timer and destroys the canvas group.
 */
using System;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.GameMenu;

namespace Tutorial
{
	public class OpenCraftForAxe : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
	{
		public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID
		{
			get { return SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.OpenCraftForAxe; }
		}

		private UnityEngine.CanvasGroup _simpleUICanvasGroup;
		private System.Collections.IEnumerator _openDialogAfterDelay;


		public override void Enter()
		{
			_entity.GetButtonsManager().DisableButton("Sneak");
			_entity.GetButtonsManager().DisableButton("Auto");
			_entity.GetButtonsManager().DisableButton("Shop");
			_entity.GetButtonsManager().DisableButton("Aiming");
			_entity.GetButtonsManager().DisableButton("Build");
			_entity.GetButtonsManager().DisableButton("FastSlot");
			_entity.GetButtonsManager().DisableButton("Quest");
			_entity.GetButtonsManager().DisableButton("QuestPanel");
			_entity.GetButtonsManager().DisableButton("Raft");
			// Highlight is set once here and turned off in Exit.
			_entity.GetButtonsManager().ActiveButtonOn("Craft", 1f);
			
			_entity.StartCoroutine(InitDialogsAfterFrame());
		}

		private System.Collections.IEnumerator InitDialogsAfterFrame()
		{
			yield return null;
			
			_simpleUICanvasGroup = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.gameObject.AddComponent<UnityEngine.CanvasGroup>();
			
			_simpleUICanvasGroup.alpha = 0f;
			var title = GameLocalization.Localize("tutorial_mentor_name2");
			var text = GameLocalization.Localize("tutorial_mentor_resground_after");
			var icon = UnityEngine.Resources.Load<UnityEngine.Sprite>("Tutorial/amulet");
			
			// The callbacks of this one-off message lead to DialogOpen, not DialogClosed, so
			// closing it shows the intro instead of starting the timer.
			Dialog.Show(title, text, icon, null, () => { DialogOpen(); }, 
				() => { DialogOpen(); },
				()=> {	DialogOpen(); }
			);
		}
		
		private System.Collections.IEnumerator OpenDialogAfterDelay(float delay)
		{
			yield return new UnityEngine.WaitForSeconds(delay);

			DialogOpen();
		}
		
		private void DialogOpen()
		{	
			// The canvas group stays at 0 until the intro dialog closes.
			_simpleUICanvasGroup.alpha = 0f;
			
			var title = GameLocalization.Localize("tutorial_mentor_name2");
			var text = GameLocalization.Localize("tutorial_mentor_craftinstrument_intro");
			var icon = UnityEngine.Resources.Load<UnityEngine.Sprite>("Tutorial/amulet");
			
			Dialog.Show(title, text, icon, null, () => { DialogClosed(); }, 
				() => { DialogClosed(); },
				()=> {	DialogClosed(); }
			);
		}

		private void DialogClosed()
		{
			_simpleUICanvasGroup.alpha = 1f;
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			// Only the intro dialog is scheduled to repeat.
			_openDialogAfterDelay = OpenDialogAfterDelay(40f);
			_entity.StartCoroutine(_openDialogAfterDelay);
		}

		public override void Execute()
		{
			// Get is tested first, so when no CraftView exists the && stops before the
			// activeInHierarchy lookup.
			if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>() && SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<SimpleUI.Craft.CraftView>().gameObject.activeInHierarchy)
			{
				_entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.CraftAxe);
			}
		}

		public override void Exit()
		{
			_entity.GetGestureManager().DeleteGesture();
			
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			// Highlight is cleared after the buttons return to their starting state.
			_entity.GetButtonsManager().ActiveButtonOff();
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			UnityEngine.Object.Destroy(_simpleUICanvasGroup);
		}
	}
}
