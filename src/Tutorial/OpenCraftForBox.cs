/*
 * Runs a step that waits for the craft screen to open before the box is crafted. Enter disables
 * the buttons that are not needed and locks movement. The mentor intro dialog appears a frame
 * later and reopens 40 seconds after each close. Execute keeps the Craft button highlighted on
 * every tick and moves to CraftBox once a CraftView exists and is both active in the hierarchy and
 * active itself. Exit clears the highlight and gesture, unlocks movement, stops the timer and
 * removes the canvas group.
 */
using System;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.GameMenu;

namespace Tutorial
{
	public class OpenCraftForBox : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
	{
		public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID
		{
			get { return SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.OpenCraftForBox; }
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
			
			// Shared static flag that Exit sets back to false.
			Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = true;

			_entity.StartCoroutine(InitDialogsAfterFrame());
		}

		private System.Collections.IEnumerator InitDialogsAfterFrame()
		{
			yield return null;
			
			// The first DialogOpen runs only after this assignment.
			_simpleUICanvasGroup = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.gameObject.AddComponent<UnityEngine.CanvasGroup>();
			
			DialogOpen();
		}
		
		private System.Collections.IEnumerator OpenDialogAfterDelay(float delay)
		{
			yield return new UnityEngine.WaitForSeconds(delay);

			DialogOpen();
		}
		
		private void DialogOpen()
		{
			// Guarded so that a missing or destroyed group only skips the fade; Unity's == null is
			// true for destroyed objects.
			if (_simpleUICanvasGroup != null)
			{
				_simpleUICanvasGroup.alpha = 0f;
			}
			
			var title = GameLocalization.Localize("tutorial_mentor_name2");
			var text = GameLocalization.Localize("tutorial_mentor_craftchest_intro");
			var icon = UnityEngine.Resources.Load<UnityEngine.Sprite>("Tutorial/amulet");
			
			// Every way of dismissing the dialog goes through DialogClosed, which restarts the
			// 40-second reopen timer.
			Dialog.Show(title, text, icon, null, () => { DialogClosed(); }, 
				() => { DialogClosed(); },
				()=> {	DialogClosed(); }
			);
		}

		private void DialogClosed()
		{
			if (_simpleUICanvasGroup != null)
			{
				_simpleUICanvasGroup.alpha = 1f;
			}
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			_openDialogAfterDelay = OpenDialogAfterDelay(40f);
			_entity.StartCoroutine(_openDialogAfterDelay);
		}

		public override void Execute()
		{
			// Applied again on every tick instead of once in Enter.
			_entity.GetButtonsManager().ActiveButtonOn("Craft", 1f);
			
			// The view must exist and be active both in the hierarchy and by its own flag; a
			// missing view stops the && at the first test.
			if (SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>() && SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeInHierarchy &&
			    SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeSelf)
			{
				_entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.CraftBox);
			}
		}

		public override void Exit()
		{
			_entity.GetGestureManager().DeleteGesture();
			
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			_entity.GetButtonsManager().ActiveButtonOff();
			
			Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			// Same null guard as the fade, so Destroy is skipped when no group was created.
			if (_simpleUICanvasGroup != null)
			{
				UnityEngine.Object.Destroy(_simpleUICanvasGroup);
			}
		}
	}
}
