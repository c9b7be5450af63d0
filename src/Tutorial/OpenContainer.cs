/*
 * Runs the chest-opening step. Enter locks movement through the static
 * FirstPersonControl.IsLockMove and disables most buttons, but leaves Interaction available. Each
 * Execute lights the Interaction button while an interaction is selected. It sends the player back
 * to MoveControlToChest if they are farther than 4 units from the chest, and otherwise advances to
 * GetItemsFromContainer once the inventory view is active. The mentor dialog appears a frame after
 * Enter and reopens 40 seconds after each close until Exit, which unlocks movement and restores
 * the buttons.
 */
using System;
using Core.Interactions;
using SimpleUI;
using SimpleUI.Inventory;

namespace Tutorial
{
	public class OpenContainer : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
	{
		public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID
		{
			get { return SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.OpenContainer; }
		}

		private UnityEngine.GameObject _playerObj;
		/// <summary>
		/// Leave radius, paired with the 3.5-unit arrival radius in MoveControlToChest.
		/// </summary>
		private float _targetDistance = 4f;

		private UnityEngine.CanvasGroup _simpleUICanvasGroup;
		private System.Collections.IEnumerator _openDialogAfterDelay;


		public override void Enter()
		{
			_playerObj = UnityEngine.GameObject.FindGameObjectWithTag("Player");
			
			_entity.GetButtonsManager().DisableButton("Sneak");
			_entity.GetButtonsManager().DisableButton("Auto");
			_entity.GetButtonsManager().DisableButton("Inventory");
			_entity.GetButtonsManager().DisableButton("Craft");
			_entity.GetButtonsManager().DisableButton("Shop");
			_entity.GetButtonsManager().DisableButton("Aiming");
			_entity.GetButtonsManager().DisableButton("Build");
			_entity.GetButtonsManager().DisableButton("FastSlot");
			_entity.GetButtonsManager().DisableButton("Quest");
			_entity.GetButtonsManager().DisableButton("QuestPanel");
			_entity.GetButtonsManager().DisableButton("Raft");
			
			// Shared static flag that stays set until Exit clears it.
			Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = true;

			_entity.StartCoroutine(InitDialogsAfterFrame());
		}

		private System.Collections.IEnumerator InitDialogsAfterFrame()
		{
			yield return null;
			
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
			_simpleUICanvasGroup.alpha = 0f;
			
			var title = GameLocalization.Localize("tutorial_mentor_name1");
			var text = GameLocalization.Localize("tutorial_mentor_chest_intro");
			var icon = UnityEngine.Resources.Load<UnityEngine.Sprite>("Tutorial/chest");
			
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
			var playerPos = _playerObj.transform.position;
			// The chest position is read from the target manager on every tick instead of being
			// cached.
			var chestPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;
			var distanceToTarget = UnityEngine.Vector3.Distance(playerPos, chestPos);
			
			// The highlight follows the current selection frame by frame and is switched off
			// whenever nothing is selected.
			if (AbstractInteraction.CurrentSelected != null)
			{
				_entity.GetButtonsManager().ActiveButtonOn("Interaction", 0.67f);
			}
			else
			{
				_entity.GetButtonsManager().ActiveButtonOff();
			}
			
			if (distanceToTarget > _targetDistance)
			{
				_entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.MoveControlToChest);
				
				// Returning here skips the inventory check, so only one step change is requested
				// this tick.
				return;
			}
			
			var inventory = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>();

			// An open chest is detected by the inventory view becoming active in the hierarchy.
			if (inventory.gameObject.activeInHierarchy)
			{
				_entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.GetItemsFromContainer);
			}
		}

		public override void Exit()
		{
			// Clears the highlight before the buttons go back to their starting state.
			_entity.GetButtonsManager().ActiveButtonOff();
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			
			Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}

			UnityEngine.Object.Destroy(_simpleUICanvasGroup);
		}
	}
}
