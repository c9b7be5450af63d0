/*
 * Tutorial step in which the player fights a pirate. Enter disables most HUD buttons, spawns the
 * pirate at EnemySpawnPlace turned 180 degrees with its AI input inactive, and registers it as
 * Pirate_Tutor for the next step. Two mentor dialogs play over a faded SimpleUI. Opening the
 * second starts a half-second camera look at the pirate's head, and closing it activates the
 * pirate and arms a 40-second reminder. In Execute, coming within 3 units locks the view on the
 * pirate and shows a modal blocker with a hole at the attack button, and the pirate's death moves
 * the tutorial to OpenPirateContainer.
 */
using System;
using System.Collections;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Tutorial
{
    public class WarStep : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private Animator _anim;
        private Core.Character.AI.HumanoidTutorInput _mobInput;
        private TutorIslandMob _tutorIslandMob;
        /// <summary>
        /// Length, in seconds, of the look at the pirate's head that each opening of the fighting
        /// dialog starts.
        /// </summary>
        private float _firstLookTimer = 0.5f;
        /// <summary>
        /// Seconds spent on that look so far. Enter sets it to float.MaxValue, so no look happens
        /// before the dialog opens.
        /// </summary>
        private float _lookTime;
        private CanvasGroup _simpleUICanvasGroup;

        private IEnumerator _openDialogAfterDelay;

        public override TutorialStep StateID => TutorialStep.War;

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
            _entity.GetButtonsManager().DisableButton("Raft");

            _playerObj = GameObject.FindGameObjectWithTag("Player");
            _playerObj.GetComponent<FPTargetFinder>().enabled = false;
                
            var mobPref = Resources.Load<GameObject>("Mobs/Pirate_Tutor");
            var mobObj = Object.Instantiate(mobPref);
            _mobInput = mobObj.GetComponent<Core.Character.AI.HumanoidTutorInput>();
            // Turns the spawned pirate half a turn about the vertical axis.
            mobObj.transform.rotation *= Quaternion.Euler(Vector3.up * 180f);
            // The pirate stays passive until the fighting dialog is closed.
            _mobInput.IsActive = false;
            mobObj.transform.position = _entity.GetTargetManager().GetTargetObj("EnemySpawnPlace").transform
                .position;
            // OpenPirateContainer finds this pirate by this name instead of spawning its own.
            _entity.GetTargetManager().AddUnit("Pirate_Tutor", mobObj);
            _tutorIslandMob = mobObj.GetComponent<TutorIslandMob>();
            // Inactive children are included in the search for the Animator.
            _anim = mobObj.GetComponentInChildren<Animator>(true);
            _entity.StartCoroutine(InitDialogsAfterFrame());
            _lookTime = float.MaxValue;
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            _simpleUICanvasGroup.alpha = 0;
            var title = GameLocalization.Localize("tutorial_mentor_name2");
            var text = GameLocalization.Localize("tutorial_mentor_useinstrument_after");
            var icon = Resources.Load<Sprite>("Tutorial/amulet");
            SimpleUI.Dialog.Show(title, text, icon,
                null, () => { DialogOpen(); },
                () => { DialogOpen(); },
                () => { DialogOpen(); });
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        private void DialogOpen()
        {
            // Restarts the head look. Reminders come through here too, so every reopening of the
            // dialog repeats the half-second look.
            _lookTime = 0;
            _simpleUICanvasGroup.alpha = 0;
            var title = GameLocalization.Localize("tutorial_mentor_name2");
            var text = GameLocalization.Localize("tutorial_mentor_fighting_intro");
            var icon = Resources.Load<Sprite>("Tutorial/amulet");
            SimpleUI.Dialog.Show(title, text, icon,
                null, () => { DialogClosed(); },
                () => { DialogClosed(); },
                () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            // Closing the fighting dialog is what lets the pirate act.
            _mobInput.IsActive = true;
            _simpleUICanvasGroup.alpha = 1;
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            _openDialogAfterDelay = OpenDialogAfterDelay(40f);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        public override void Execute()
        {
            // Checked first, so the step ends on the frame the pirate's health reaches zero,
            // before any camera or blocker work.
            if (_tutorIslandMob.Health <= 0)
            {
                _entity.ChangeStep(TutorialStep.OpenPirateContainer);
                return;
            }

            // While under 0.5 s of look time the camera stays on the head, about 30 frames at 60
            // fps; after that the target is released each frame.
            if (_firstLookTimer > _lookTime)
            {
                _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(_anim.GetBoneTransform(HumanBodyBones.Head));
                _lookTime += Time.deltaTime;
            }
            else
            {
                _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            }

            // Runs after the look branch, so within 3 units the head target overrides the release
            // made above in the same frame, and the blocker is shown with its hole at the attack
            // button's rect.
            if (Vector3.Distance(_playerObj.transform.position, _tutorIslandMob.transform.position) < 3f)
            {
                _playerObj.GetComponent<FirstPersonControl>()
                    .SetLookAtTarget(_anim.GetBoneTransform(HumanBodyBones.Head));

                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>()
                    .ActivateHole(_entity.AttackButtonRect, 1);
                SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            }
        }

        public override void Exit()
        {
            // Undoes the step's UI state: gestures, buttons, targets, the joystick made active,
            // the camera, the blocker, a held Attack button and the movement lock.
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            CustomInput.CustomButton.AllButtons["Attack"].Release();
            FirstPersonControl.IsLockMove = false;
            // Stops a pending reminder so it cannot reopen the fighting dialog after the step has
            // ended.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            Object.Destroy(_simpleUICanvasGroup);
        }
    }
}
