/*
 * Runs the chopping stage of the tutorial state machine. Enter disables most HUD buttons and the
 * Action button, marks every ChopInteraction within 50 units of the player, and points the path
 * and the camera at the nearest one. It also subscribes to ChopInteraction.OnTutorChop. Execute
 * runs every tick: while a ChopInteraction is selected it shows the interaction button and, once
 * the first 2-second look is over, aims the camera at that interaction's LookAtTarget. The first
 * chop event moves the machine to War. A one-frame-delayed intro dialog leads into the chopping
 * dialog, which reopens 40 seconds after each close until Exit.
 */
using System.Collections;
using System.Linq;
using Core.Audio;
using Core.Building;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Modules.Quest;
using FSM;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Tutorial
{
    public class ChopStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.Chop;

        /// <summary>
        /// Raised by Chop through the OnTutorChop event; any value above 0 ends the step on the
        /// next Execute.
        /// </summary>
        private int _chopCount;

        private AbstractInteraction[] _interArray;
        private GameObject _playerObj;

        /// <summary>
        /// False for the first 2 seconds, during which Execute leaves the camera target alone so
        /// the first look at the nearest tree is not overridden.
        /// </summary>
        private bool _startLookDone;

        private float _chopDistance = 3;

        private GameObject _wayNotifObj;

        private WayNotifier _wayNotif;

        private CustomButton _actionBtn;

        private CanvasGroup _simpleUICanvasGroup;

        /// <summary>
        /// Set the first time a ChopInteraction is selected; it switches DialogOpen from the intro
        /// text to the hint text.
        /// </summary>
        private bool _isNear;

        private IEnumerator _openDialogAfterDelay;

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

            _actionBtn = _entity.GetButtonsManager().GetButtonObj("Action").GetComponent<CustomButton>();
            // Disabled for the step and enabled again in Exit.
            _actionBtn.enabled = false;
            
            _entity.GetButtonsManager().DisableButton("Raft");
            _playerObj = GameObject.FindGameObjectWithTag("Player");
            ChopInteraction.OnTutorChop += Chop;

            // Snapshot of the values in the first entry of AbstractInteraction.Interactions, taken
            // once on Enter.
            _interArray = AbstractInteraction.Interactions[0].Select(c => c.Value).ToArray();

            // Nearest search: distance starts at infinity so the first chop interaction in range
            // wins, and later ones replace it only if strictly closer; with trees at 12, 8 and 60
            // units, the one at 8 is picked and the one at 60 is skipped.
            float distance = float.PositiveInfinity;
            Transform targetTrans = null;

            for (int i = 0; i < _interArray.Length; i++)
            {
                if (_interArray[i] == null)
                    continue;

                float currentDistance = Vector3.Distance(_interArray[i].transform.position, _playerObj.transform.position);
                if (currentDistance > 50) 
                    continue;

                ChopInteraction chopInter = _interArray[i] as ChopInteraction;
                if (chopInter != null)
                {
                    // Every chop interaction within range gets a marker 5 units above it, not only
                    // the nearest.
                    _entity.GetTargetManager().CreateTarget(chopInter.transform.position + 5 * Vector3.up,
                        chopInter.transform);
                    if (currentDistance < distance)
                    {
                        distance = currentDistance;
                        targetTrans = chopInter.transform;
                    }
                }
            }

            _playerObj.GetComponent<FPTargetFinder>().enabled = false;

            // If no ChopInteraction lies within 50 units, targetTrans stays null and no path is
            // shown.
            if (targetTrans != null)
                InitWay(targetTrans);

            // When no interaction was found this passes null, the same value used elsewhere to
            // clear the look target.
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(targetTrans);

            _entity.StartCoroutine(SetNullTarget());
            
            // Unlike the building step, the dialogs here always start, with no counter check.
            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        /// <summary>
        /// Intro dialog shown one frame after Enter; every way of closing it calls DialogOpen, so
        /// it chains straight into the chopping dialog.
        /// </summary>
        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            _simpleUICanvasGroup.alpha = 0;

            string title, text;
            Sprite icon;

            title = GameLocalization.Localize("tutorial_mentor_name2");
            text = GameLocalization.Localize("tutorial_mentor_craftinstrument_after");
            icon = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(title, text, icon, null, () => { DialogOpen(); }, () => { DialogOpen(); }, () => { DialogOpen(); });
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        /// <summary>
        /// Hides the HUD through the CanvasGroup and shows the chopping intro or hint depending on
        /// _isNear; all three callbacks lead to DialogClosed.
        /// </summary>
        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;
            
            string title, text;
            Sprite icon;

            title = GameLocalization.Localize("tutorial_mentor_name2");
            text = string.Empty;
            if (!_isNear)
                text = GameLocalization.Localize("tutorial_mentor_useinstrument_intro");
            else
                text = GameLocalization.Localize("tutorial_mentor_useinstrument_hint");
            
            icon = Resources.Load<Sprite>("Tutorial/amulet");
            
            SimpleUI.Dialog.Show(title, text, icon, null, () => { DialogClosed(); }, () => { DialogClosed(); },
                () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;

            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);
            // Stops any pending reopen before scheduling the next one, so only one reopen timer
            // runs.
            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        private IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2);
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            // From here on Execute drives the camera target from the current selection.
            _startLookDone = true;
        }

        private void InitWay(Transform target)
        {
            // Only called when a target was found, so otherwise _wayNotifObj stays null until
            // Exit.
            _wayNotifObj = Object.Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, target.transform.position, 3, 10, true);
        }

        public override void Execute()
        {
            // The joystick is forced visible on every tick.
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            if (AbstractInteraction.CurrentSelected != null && AbstractInteraction.CurrentSelected is ChopInteraction)
            {
                if (!_isNear)
                {
                    _isNear = true;
                    DialogOpen();
                }
                
                // Before _startLookDone the first aim set in Enter stays in place.
                if (_startLookDone)
                    _playerObj.GetComponent<FirstPersonControl>()
                        .SetLookAtTarget((AbstractInteraction.CurrentSelected as ChopInteraction).LookAtTarget);
                // The interaction button is highlighted while a chop target is selected and turned
                // off as soon as nothing suitable is selected.
                _entity.GetButtonsManager().ActiveButtonOn("Interaction", 1);
            }
            else
            {
                if (_startLookDone)
                    _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
                _entity.GetButtonsManager().ActiveButtonOff();
            }

            if (_chopCount > 0)
            {
                // Checked after the selection handling, so the last tick still updates the buttons
                // before the switch to War.
                _entity.ChangeStep(TutorialStep.War);
            }
        }

        /// <summary>
        /// Reverses Enter: clears the look target, enables the target finder and Action button,
        /// restores buttons, unsubscribes, unlocks movement, removes the path and CanvasGroup, and
        /// stops the pending reopen.
        /// </summary>
        public override void Exit()
        {
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            _entity.GetTutMessageManager().Hide();
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _actionBtn.enabled = true;
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            ChopInteraction.OnTutorChop -= Chop;
            FirstPersonControl.IsLockMove = false;
            Object.Destroy(_wayNotifObj);
            
            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);
            
            Object.Destroy(_simpleUICanvasGroup);
        }

        private void Chop()
        {
            _chopCount++;
        }
    }
}
