/*
 * Runs the second movement step, in which the player walks to the start chest. Enter keeps the
 * reduced HUD and places a target marker two units above the chest. It also turns the first-person
 * view toward the chest for two seconds and spawns a WayNotifier that shows a path from the player
 * to the chest. The mentor dialog works as in the other steps: a CanvasGroup on the SimpleUI root
 * is faded out while the dialog shows, and the dialog reopens 40 seconds after each close. Execute
 * hands over to OpenContainer once the player is within 3.5 units, and Exit undoes all of this.
 */
using System;
using SimpleUI;

namespace Tutorial
{
	public class MoveControlToChest : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
	{
		public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID
		{
			get { return SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.MoveControlToChest; }
		}

		private UnityEngine.GameObject _playerObj;
		private UnityEngine.Vector3 _chestPos;
		private UnityEngine.GameObject _wayNotifObj;
		private WayNotifier _wayNotif;
		/// <summary>
		/// Arrival radius. It is smaller than the 4-unit leave radius in OpenContainer, so at 3.8
		/// units neither step switches and the two don't bounce back and forth.
		/// </summary>
		private float _targetDistance = 3.5f;

		private UnityEngine.CanvasGroup _simpleUICanvasGroup;
		private System.Collections.IEnumerator _openDialogAfterDelay;

		public override void Enter()
		{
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
			_entity.GetButtonsManager().DisableButton("Interaction");
			_entity.GetButtonsManager().DisableButton("Raft");
			_entity.GetButtonsManager().SetActiveOfButton("Joystick", true);

			var customJoystick = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomInput.CustomJoyStick>();
			customJoystick.SetNewType(CustomInput.CustomJoyStick.CustomJoyStickType.DesignOnly);

			_playerObj = UnityEngine.GameObject.FindGameObjectWithTag("Player");

			_chestPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;

			// The marker is placed 2 units above the chest's position.
			_entity.GetTargetManager().CreateTarget(_chestPos + UnityEngine.Vector3.up * 2f, null);
			// Target finding is turned off while the view is forced onto the chest; SetNullTarget
			// turns it back on after two seconds.
			_playerObj.GetComponent<FPTargetFinder>().enabled = false;

			_playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(_entity.GetTargetManager().GetTargetObj("StartChest").transform);
			_entity.StartCoroutine(SetNullTarget());
			
			// Loaded from Resources and instantiated on each Enter; Exit destroys this instance.
			_wayNotifObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("WayNotifier"));
			_wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
			_wayNotif.ShowWay(_playerObj.transform.position, _chestPos, 3f, 10f, true);
			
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
			// Hides the SimpleUI canvas behind the dialog until DialogClosed restores it.
			_simpleUICanvasGroup.alpha = 0f;
			
			var title = GameLocalization.Localize("tutorial_mentor_name1");
			var text = GameLocalization.Localize("tutorial_mentor_look_after");
			var icon = UnityEngine.Resources.Load<UnityEngine.Sprite>("Tutorial/chest");
			
			// Every way of dismissing the dialog goes through DialogClosed, which restarts the
			// 40-second reopen timer.
			Dialog.Show(title, text, icon, null, () => { DialogClosed(); }, 
				() => { DialogClosed(); },
				()=> {	DialogClosed(); }
			);
		}

		private void DialogClosed()
		{
			// A dialog closed after Exit destroyed the canvas group belongs to a step that is over.
			if (_simpleUICanvasGroup == null)
				return;
			_simpleUICanvasGroup.alpha = 1f;
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			_openDialogAfterDelay = OpenDialogAfterDelay(40f);
			_entity.StartCoroutine(_openDialogAfterDelay);
		}

		private System.Collections.IEnumerator SetNullTarget()
		{
			// After two seconds, releases the forced look-at and turns target finding back on.
			yield return new UnityEngine.WaitForSeconds(2f);

			_playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(null);
			_playerObj.GetComponent<FPTargetFinder>().enabled = true;
		}

		public override void Execute()
		{
			var playerPos = _playerObj.transform.position;
			var distanceToTarget = UnityEngine.Vector3.Distance(playerPos, _chestPos);

			// Strict comparison: at exactly 3.5 units the step stays.
			if (distanceToTarget < _targetDistance)
			{
				_entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.OpenContainer);
			}
		}

		public override void Exit()
		{
			_entity.GetGestureManager().DeleteGesture();
			
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			_entity.GetTargetManager().DeleteAllTargets();

			var customJoystick = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomInput.CustomJoyStick>();
			customJoystick.SetNewType(CustomInput.CustomJoyStick.CustomJoyStickType.Normal);

			// Repeats what SetNullTarget restores, so ending the step before its two seconds are
			// up still gives the player back control of the view.
			_playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(null);
			_playerObj.GetComponent<FPTargetFinder>().enabled = true;

			UnityEngine.Object.Destroy(_wayNotifObj);

			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			UnityEngine.Object.Destroy(_simpleUICanvasGroup);
		}
	}
}
