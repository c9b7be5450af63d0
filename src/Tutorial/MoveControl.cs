/*
 * Runs the first movement step of the tutorial as a state driven by TutorialManager (_entity),
 * which calls Enter once, Execute every tick and Exit when the step ends. Enter leaves only the
 * joystick on, in its DesignOnly type. It also caches the player, the point for the move gesture
 * and the chest position, then starts a coroutine that adds a CanvasGroup to the SimpleUI root and
 * opens the mentor dialog. Each close of that dialog restores the UI and schedules a reopen 40
 * seconds later, so the hint keeps coming back until Exit. Execute adds up joystick input over
 * time and switches to MoveControlToChest once enough has been given.
 */
using System;
using SimpleUI;

namespace Tutorial
{
	[Serializable]
	public class MoveControl : FSM.FSMState<TutorialManager, SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep>
	{
		public override SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep StateID
		{
			get { return SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.MoveControl; }
		}

		/// <summary>
		/// Threshold for the weighted input total in _changeTargetTempTime; once the total exceeds
		/// it, Execute requests MoveControlToChest.
		/// </summary>
		private float _changeTargetTime = 1f;
		/// <summary>
		/// Running sum of deltaTime scaled by combined axis magnitude, so separate short pushes on
		/// the stick add up toward the threshold.
		/// </summary>
		private float _changeTargetTempTime;
		private UnityEngine.GameObject _playerObj;
		private Core.Interactions.InteractionDetector _playerInteractionDetector;
		private bool _isPlayerCatchChest;
		private UnityEngine.Vector3 _gesturePos;
		private UnityEngine.Vector3 _chestPos;

		private UnityEngine.CanvasGroup _simpleUICanvasGroup;
		/// <summary>
		/// Stored because Unity's StopCoroutine(IEnumerator) needs the same enumerator instance
		/// that was passed to StartCoroutine.
		/// </summary>
		private System.Collections.IEnumerator _openDialogAfterDelay;

		public override void Enter()
		{
			_entity.GetButtonsManager().DisableButton("Sneak");
			_entity.GetButtonsManager().DisableButton("Auto");
			_entity.GetButtonsManager().DisableButton("Inventory");
			_entity.GetButtonsManager().DisableButton("Craft");
			_entity.GetButtonsManager().DisableButton("Shop");
			_entity.GetButtonsManager().DisableButton("Aiming");
			_entity.GetButtonsManager().DisableButton("Interaction");
			_entity.GetButtonsManager().DisableButton("Build");
			_entity.GetButtonsManager().DisableButton("FastSlot");
			_entity.GetButtonsManager().DisableButton("Quest");
			_entity.GetButtonsManager().DisableButton("QuestPanel");
			_entity.GetButtonsManager().DisableButton("Raft");
			_entity.GetButtonsManager().SetActiveOfButton("Joystick", true);

			var customJoystick = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomInput.CustomJoyStick>();
			customJoystick.SetNewType(CustomInput.CustomJoyStick.CustomJoyStickType.DesignOnly);

			_playerObj = UnityEngine.GameObject.FindGameObjectWithTag("Player");

			// The gesture sits on the stick knob: the local position of the joystick's first child
			// plus the local position of that child's first child.
			var joystickPos = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetChild(0).localPosition;
			var stickOffset = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetChild(0).GetChild(0).localPosition;
			_gesturePos = joystickPos + stickOffset;

			_chestPos = _entity.GetTargetManager().GetTargetObj("StartChest").transform.position;
			
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<UI.PlayerControls.HUDView>().TutorMoveHole.gameObject.SetActive(true);

			// The canvas group and the first dialog are set up one frame later, so the first
			// DialogOpen runs only after the group has been assigned.
			_entity.StartCoroutine(InitDialogsAfterFrame());
		}

		private System.Collections.IEnumerator InitDialogsAfterFrame()
		{
			yield return null;
			
			// Put on the SimpleUI root so a single alpha value fades the whole UI behind the
			// dialog; Exit destroys this component.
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
			// Hides the SimpleUI canvas while the mentor dialog is up; DialogClosed sets it back
			// to 1.
			_simpleUICanvasGroup.alpha = 0f;
			
			var title = GameLocalization.Localize("tutorial_mentor_name1");
			var text = GameLocalization.Localize("tutorial_mentor_move_intro");
			var icon = UnityEngine.Resources.Load<UnityEngine.Sprite>("Tutorial/chest");
			
			// All three callbacks go to DialogClosed, so however the dialog is dismissed, the UI
			// comes back and the 40-second reopen timer restarts.
			Dialog.Show(title, text, icon, null, () => { DialogClosed(); }, 
				() => { DialogClosed(); },
				()=> {	DialogClosed(); }
			);
		}

		private void DialogClosed()
		{
			_simpleUICanvasGroup.alpha = 1f;
			
			// Stops any earlier timer first, so at most one reopen is pending at a time.
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}
			
			_openDialogAfterDelay = OpenDialogAfterDelay(40f);
			_entity.StartCoroutine(_openDialogAfterDelay);
		}

		public override void Execute()
		{
			var playerPos = _playerObj.transform.position;
			var distanceToTarget = UnityEngine.Vector3.Distance(playerPos, _chestPos);
			
			var gestureOnScene = _entity.GetGestureManager().IsGestureOnScene();
			var vertInput = UnityEngine.Mathf.Abs(CustomInput.CustomAxis.AllAxis["Vertical"].GetAxisValue());
			var horInput = UnityEngine.Mathf.Abs(CustomInput.CustomAxis.AllAxis["Horizontal"].GetAxisValue());

			// Counts as player input only when the combined absolute value is above 0.2; at or
			// below that the player is treated as idle.
			var playerInput = vertInput + horInput > 0.2f;

			// Input is weighted by magnitude. At a combined value of 1 the 1-second threshold is
			// crossed after about one second of input; at 0.5 it takes about two seconds.
			_changeTargetTempTime += UnityEngine.Time.deltaTime * (vertInput + horInput);
			
			if (_changeTargetTempTime > _changeTargetTime)
			{
				_entity.ChangeStep(SharedLogic.ConcreteSharedLogic.src.Modules.TutorialStep.MoveControlToChest);
			}

			// While idle, the move gesture is created at the stick if none is showing; any input
			// above 0.2 deletes it.
			if (playerInput == false)
			{
				if (gestureOnScene == false)
				{
					_entity.GetGestureManager().CreateGesture(GestureManager.GestureType.Move, _gesturePos);
				}
			}
			else
			{
				_entity.GetGestureManager().DeleteGesture();
			}
		}

		public override void Exit()
		{
			// Returns the HUD, gesture, targets and joystick type to their normal states so the
			// next step starts from the buttons' starting state.
			SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<UI.PlayerControls.HUDView>().TutorMoveHole.gameObject.SetActive(false);
			
			_entity.GetGestureManager().DeleteGesture();
			_entity.GetButtonsManager().SetToStartingStateAllButtons();
			_entity.GetTargetManager().DeleteAllTargets();

			var customJoystick = _entity.GetButtonsManager().GetButtonObj("Joystick").transform.GetComponentInChildren<CustomInput.CustomJoyStick>();
			customJoystick.SetNewType(CustomInput.CustomJoyStick.CustomJoyStickType.Normal);
			
			if(_openDialogAfterDelay != null){
				_entity.StopCoroutine(_openDialogAfterDelay);
			}

			UnityEngine.Object.Destroy(_simpleUICanvasGroup);
		}
	}
}
