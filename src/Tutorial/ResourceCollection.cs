/*
 * Tutorial step that teaches picking up resources lying on the ground. Enter disables most HUD
 * buttons and the Action button, marks every pickup within 50 units of the player with a target
 * marker and turns the camera to the nearest one for two seconds. PickupInteraction.OnTutorPickup
 * is pointed at PickUp, which raises this step's counter in TutorialModule, and Execute moves on
 * to OpenCraftForAxe once that counter is above zero. Three chained mentor dialogs run over a
 * faded SimpleUI, the last one repeating 40 seconds after each close. Exit restores buttons,
 * camera, movement and the pickup hook and removes all markers.
 */
using System;
using System.Collections;
using ConcreteSharedLogic.src;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

namespace Tutorial
{
    public class ResourceCollection : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private InteractionDetector _playerInteractionDetector;
        private bool _isPlayerCatchObject;
        private int _resCount;
        /// <summary>
        /// False during the first two-second look at the nearest pickup; Execute only steers the
        /// camera once SetNullTarget has set it.
        /// </summary>
        private bool _startLookDone;
        /// <summary>
        /// CustomButton of the Action button, disabled for the whole step and enabled again in
        /// Exit.
        /// </summary>
        private CustomButton _actionBtn;
        private CanvasGroup _simpleUICanvasGroup;
        private IEnumerator _openDialogAfterDelay;

        public override TutorialStep StateID => TutorialStep.ResourceCollection;

        public override void Enter()
        {
            _startLookDone = false;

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
            
            _actionBtn = _entity.GetButtonsManager().GetButtonObj("Action").GetComponent<CustomButton>();
            _actionBtn.enabled = false;

            _playerObj = GameObject.FindGameObjectWithTag("Player");
            // Sends pickups made during this step to the tutorial counter; Exit replaces it with
            // an empty action.
            PickupInteraction.OnTutorPickup =
                PickUp;

            var minDist = float.PositiveInfinity;
            Transform bestPoint = null;
            // Only interactions in slot 0 of AbstractInteraction.Interactions are scanned, and
            // anything that is not a PickupInteraction is skipped.
            foreach (var kvp in AbstractInteraction.Interactions[0])
            {
                var pickup = kvp.Value as PickupInteraction;
                if (pickup == null)
                {
                    continue;
                }

                // Squared distance is compared with 2500, which is 50 units: a pickup 30 units
                // away (900) gets a marker, one 60 units away (3600) does not.
                var dist = Vector3.SqrMagnitude(pickup.transform.position - _playerObj.transform.position);
                if (dist < 2500)
                {
                    // Each marker is placed 1.5 units above the pickup and parented to it;
                    // TargetManager also adds a ground effect under it.
                    _entity.GetTargetManager()
                        .CreateTarget(pickup.transform.position + Vector3.up * 1.5f, pickup.transform);
                    // The nearest marked pickup becomes the first look target. If none is in
                    // range, bestPoint stays null and the camera is given no target.
                    if (dist < minDist)
                    {
                        minDist = dist;
                        bestPoint = pickup.transform;
                    }
                }
            }

            _playerObj.GetComponent<FPTargetFinder>().enabled = false;
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(bestPoint);
            // Releases the camera after two seconds and hands look control to Execute.
            _entity.StartCoroutine(SetNullTarget());
            // As in BuildStep, a resumed step whose pickup is already counted ends at its first
            // Execute and shows no dialogs.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) == 0)
                _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            _simpleUICanvasGroup.alpha = 0;
            var title = GameLocalization.Localize("tutorial_mentor_name2");
            var text = GameLocalization.Localize("tutorial_mentor_equip_after");
            var icon = Resources.Load<Sprite>("Tutorial/amulet");
            // However the first dialog ends, the second one opens, and that one in turn opens the
            // hint dialog.
            SimpleUI.Dialog.Show(title, text, icon,
                null, () => { OpenMiddleDialog(); },
                () => { OpenMiddleDialog(); },
                () => { OpenMiddleDialog(); });
        }

        private void OpenMiddleDialog()
        {
            var title = GameLocalization.Localize("tutorial_mentor_name2");
            var text = GameLocalization.Localize("tutorial_mentor_resground_intro");
            var icon = Resources.Load<Sprite>("Tutorial/amulet");
            SimpleUI.Dialog.Show(title, text, icon, null, () =>
                {
                    DialogOpen();
                },
                () =>
                {
                    DialogOpen();
                },
                () =>
                {
                    DialogOpen();
                });
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        private void DialogOpen()
        {
            // Fades the rest of SimpleUI again each time the hint shows, including when the
            // reminder brings it back.
            _simpleUICanvasGroup.alpha = 0;
            var title = GameLocalization.Localize("tutorial_mentor_name2");
            var text = GameLocalization.Localize("tutorial_mentor_resground_hint");
            var icon = Resources.Load<Sprite>("Tutorial/amulet");
            SimpleUI.Dialog.Show(title, text, icon,
                null, () => { DialogClosed(); },
                () => { DialogClosed(); },
                () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            // Rearms one 40-second reminder; the previous one is stopped first so repeated closes
            // never stack timers.
            _openDialogAfterDelay = OpenDialogAfterDelay(40f);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        private IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2);
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _startLookDone = true;
        }

        public override void Execute()
        {
            // While a pickup is selected, movement is locked, the Interaction button is
            // highlighted and, after the first look, the camera tracks that pickup. Selecting
            // nothing, or something that is not a pickup, undoes all three.
            if (AbstractInteraction.CurrentSelected != null
                && AbstractInteraction.CurrentSelected is PickupInteraction)
            {
                FirstPersonControl.IsLockMove = true;
                _entity.GetButtonsManager().ActiveButtonOn("Interaction", 1f);
                if (_startLookDone)
                {
                    _playerObj.GetComponent<FirstPersonControl>()
                        .SetLookAtTarget(AbstractInteraction.CurrentSelected.transform);
                }
            }
            else
            {
                FirstPersonControl.IsLockMove = false;
                if (_startLookDone)
                {
                    _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
                }

                _entity.GetButtonsManager().ActiveButtonOff();
            }
            // The counter is raised by PickUp through OnTutorPickup, so a single pickup is enough
            // to advance.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >
                0)
            {
                _entity.ChangeStep(TutorialStep.OpenCraftForAxe);
            }
        }

        public override void Exit()
        {
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            
            // Clears the gestures, buttons, markers and ground effects created for this step.
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            
            _actionBtn.enabled = true;
            _entity.GetTargetManager().DeleteAllTargets();

            // An empty action rather than null, so later pickups no longer count toward this step.
            PickupInteraction.OnTutorPickup = () => { };
            FirstPersonControl.IsLockMove = false;
            
            // Stops the reminder so it cannot reopen the hint after the step has ended.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }
            GameObject.Destroy(_simpleUICanvasGroup);
        }

        private void PickUp()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>()
                .IncreaseTutorialStepCounter(StateID);
        }
    }
}
