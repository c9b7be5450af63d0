/*
 * Runs a step that waits for the player to open the inventory in its character-doll context. Enter
 * hides the joystick, disables the touchpad and most buttons, highlights Inventory and locks
 * movement. One frame later it adds a CanvasGroup to the SimpleUI root and opens the mentor
 * dialog, which reopens 40 seconds after each close. Execute moves to ItemsEquiping only while the
 * inventory view is active with its PlayerDoll context. Exit shows the joystick again, restores
 * the buttons, unlocks movement, stops the timer and destroys the canvas group.
 */
using System;
using SimpleUI;
using SimpleUI.Inventory;

namespace Tutorial
{
	public class OpenInventoryStep : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
	{
		public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID
		{
			get { return SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.OpenInvetory; }
		}

		private UnityEngine.CanvasGroup _simpleUICanvasGroup;
		private System.Collections.IEnumerator _openDialogAfterDelay;


		public override void Enter()
		{
			_entity.GetButtonsManager().DisableButton("Sneak");
			_entity.GetButtonsManager().DisableButton("Auto");
			_entity.GetButtonsManager().DisableButton("Craft");
			_entity.GetButtonsManager().DisableButton("Shop");
			_entity.GetButtonsManager().DisableButton("Aiming");
			_entity.GetButtonsManager().DisableButton("Build");
			_entity.GetButtonsManager().DisableButton("FastSlot");
			_entity.GetButtonsManager().DisableButton("Quest");
			_entity.GetButtonsManager().DisableButton("QuestPanel");
			_entity.GetButtonsManager().DisableButton("Raft");
			// The joystick is hidden for this step and shown again in Exit.
			_entity.GetButtonsManager().SetActiveOfButton("Joystick", false);
			_entity.GetButtonsManager().DisableButton("Touchpad");
			_entity.GetButtonsManager().ActiveButtonOn("Inventory", 1f);
			Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = true;

			_entity.StartCoroutine(InitDialogsAfterFrame());
		}

		private System.Collections.IEnumerator InitDialogsAfterFrame()
		{
			yield return null;
			
			// The first DialogOpen runs only after this assignment, so DialogOpen and DialogClosed
			// can use the group.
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
			// Hides the SimpleUI canvas behind the dialog until DialogClosed restores it.
			_simpleUICanvasGroup.alpha = 0f;
			
			var title = GameLocalization.Localize("tutorial_mentor_name2");
			var text = GameLocalization.Localize("tutorial_mentor_inventory_intro");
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
			
			_openDialogAfterDelay = OpenDialogAfterDelay(40f);
			_entity.StartCoroutine(_openDialogAfterDelay);
		}

		public override void Execute()
		{
			var inventory = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>();
			if (inventory.gameObject.activeInHierarchy)
			{
				// An inventory opened in any other context does not advance the step; the check
				// repeats every tick until the context is PlayerDoll.
				if (inventory.CurrentContext == InventoryViewContext.PlayerDoll)
				{
					_entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.ItemsEquiping);
				}
			}
		}

		public override void Exit()
		{
			// Shows the joystick again before all buttons go back to their starting state.
			_entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			
			Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			UnityEngine.Object.Destroy(_simpleUICanvasGroup);
		}
	}
}
