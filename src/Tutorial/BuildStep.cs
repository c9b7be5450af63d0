/*
 * Runs the building stage of the tutorial as one state of the tutorial state machine. Enter
 * disables most HUD buttons, draws a path and a marker to the first building place, and subscribes
 * to BuildUnit.OnTutorBuild so each tutorial build raises the step counter kept in TutorialModule.
 * Execute runs every tick. Once the player is within 1.5 units of the place, it pins them there
 * and moves a modal blocker hole from the Build button to the second building entry, then to the
 * build-confirm button, turning the camera to a different place for each counter value from 0 to
 * 3. When the counter reaches 4 and the building UI is hidden, the step moves to OpenCraftForBox.
 * Exit undoes the setup.
 */
using System.Collections;
using System.Linq;
using Core.Audio;
using Core.Building;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Database;
using ConcreteSharedLogic.src.Modules;
using FSM;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Tutorial
{
    public class BuildStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.Build;

        private GameObject _playerObj;
        private GameObject _buildingPlaceObj;
        private GameObject _wayNotifObj;

        private WayNotifier _wayNotif;

        private Toggle _foundToggle = null;

        private RectTransform _foundRectTrans = null;

        private FirstPersonControl _playerInput;

        private PlayerInventoryModule _playerInvenoryModule;

        /// <summary>
        /// Set the first tick the player is within 1.5 units and never reset, so DialogOpen
        /// switches from the intro text to the hint text only once.
        /// </summary>
        private bool _isNear;

        private CanvasGroup _simpleUICanvasGroup;

        /// <summary>
        /// The pending 40-second reopen coroutine, kept so it can be stopped before a new one
        /// starts and again in Exit.
        /// </summary>
        private IEnumerator _openDialogAfterDelay;

        /// <summary>
        /// Places the camera is aimed at between builds; counter values 0, 1, 2, 3 map to first,
        /// fourth, third and second, in that order.
        /// </summary>
        private Transform _firstPlace, _secondPlace, _thirdPlace, _fourthPlace;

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
            // Unsubscribed in Exit; without that, builds after this step would keep raising this
            // step's counter.
            BuildUnit.OnTutorBuild += AddCount;
            _playerObj = GameObject.FindGameObjectWithTag("Player");
            _buildingPlaceObj = _entity.GetTargetManager().GetTargetObj("BuildingPlace_0");
            _wayNotifObj = Object.Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, _buildingPlaceObj.transform.position, 3, 10, true);
            // Disabled for the whole step and enabled again in Exit.
            _playerObj.GetComponent<FPTargetFinder>().enabled = false;

            _playerInput = _playerObj.GetComponent<FirstPersonControl>();
            // Marker floats 4 units above the building place; DeleteAllTargets in Execute removes
            // it once the player arrives.
            _entity.GetTargetManager().CreateTarget(_buildingPlaceObj.transform.position + 4 * Vector3.up,
                _buildingPlaceObj.transform);

            _playerInput.SetLookAtTarget(_buildingPlaceObj.transform);

            // The forced look at the building place is cleared after 2 seconds by SetNullTarget.
            _entity.StartCoroutine(SetNullTarget());

            _playerInvenoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();

            _firstPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_1").transform;
            _secondPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_2").transform;
            _thirdPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_3").transform;
            _fourthPlace = _entity.GetTargetManager().GetTargetObj("BuildingPlace_4").transform;

            // The counter is stored in TutorialModule, so on re-entry after four builds no dialogs
            // start and _simpleUICanvasGroup is never created.
            if (UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) < 4)
                _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            // A CanvasGroup is added to the SimpleUI root so the dialog methods can hide the HUD
            // with alpha 0 and restore it with alpha 1; DialogOpen needs it to exist.
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();

            DialogOpen();
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        /// <summary>
        /// Hides the HUD and shows the mentor dialog; close, confirm and cancel all route to
        /// DialogClosed, which schedules the next showing.
        /// </summary>
        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;

            string title, text;
            Sprite icon;

            title = GameLocalization.Localize("tutorial_mentor_name2");
            text = string.Empty;
            if (!_isNear)
                text = GameLocalization.Localize("tutorial_mentor_building_intro");
            else
                text = GameLocalization.Localize("tutorial_mentor_building_hint");

            icon = Resources.Load<Sprite>("Tutorial/amulet");
            
            Dialog.Show(title, text, icon, null, () => { DialogClosed(); }, () => { DialogClosed(); },
                () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;

            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);
            // Any pending reopen is stopped first, so only one reopen waits at a time: closing at
            // 0 s schedules one at 40 s, and closing again at 45 s moves it to 85 s.
            _openDialogAfterDelay = OpenDialogAfterDelay(40);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        private IEnumerator SetNullTarget()
        {
            yield return new WaitForSeconds(2);
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
        }

        public override void Execute()
        {
            // End condition: at least four builds counted and the building panel closed; the
            // player is snapped onto the place before switching to OpenCraftForBox.
            if (_entity.GetBuildingShower().GetBuildingUIState() == BuildingUIState.Hide &&
                UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetTutorialStepCounter(StateID) >= 4)
            {
                _playerObj.transform.position = _buildingPlaceObj.transform.position;
                _entity.ChangeStep(TutorialStep.OpenCraftForBox);
                return;
            }

            if (Vector3.Distance(_playerObj.transform.position, _buildingPlaceObj.transform.position) < 1.5f)
            {
                if (!_isNear)
                {
                    _isNear = true;
                    DialogOpen();
                }

                // Movement is locked and the position is reset every tick while near, which holds
                // the player on the place.
                FirstPersonControl.IsLockMove = true;
                _playerObj.transform.position = _buildingPlaceObj.transform.position;

                // Tops the inventory up to exactly one res_wood whenever it holds none; larger
                // amounts are left alone.
                if (_playerInvenoryModule.Count("res_wood") < 1)
                    _playerInvenoryModule.Add("res_wood", 1);

                _entity.GetButtonsManager().EnableButton("Build");

                _entity.GetTargetManager().DeleteAllTargets();

                if (_entity.GetBuildingShower().GetBuildingUIState() != BuildingUIState.Hide)
                {
                    if (_foundRectTrans == null)
                    {
                        // Waits until the list content has at least two children, then caches the
                        // one at index 1 together with its Toggle on that tick.
                        if (_entity.BuildingScrollViewRect.GetChild(0).GetChild(0).childCount < 2)
                            return;

                        _foundRectTrans = _entity.BuildingScrollViewRect.GetChild(0).GetChild(0).GetChild(1)
                            .GetComponent<RectTransform>();
                        _foundToggle = _foundRectTrans.GetComponentInChildren<Toggle>();
                    }
                    else
                    {
                        // Until that entry's toggle is on, the blocker hole sits over the entry so
                        // it can be selected.
                        if (_foundToggle.isOn == false)
                        {
                            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>()
                                .ActivateHole(_foundRectTrans, 1);
                            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                        }
                        else
                        {
                            var currentCount =
                                UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>()
                                    .GetTutorialStepCounter(StateID);

                            // The camera target is re-set every tick from the current counter, so
                            // each completed build turns the view to the next place.
                            if (currentCount == 0)
                                _playerInput.SetLookAtTarget(_firstPlace);
                            else if (currentCount == 1)
                                _playerInput.SetLookAtTarget(_fourthPlace);
                            else if (currentCount == 2)
                                _playerInput.SetLookAtTarget(_thirdPlace);
                            else if (currentCount == 3)
                                _playerInput.SetLookAtTarget(_secondPlace);

                            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>()
                                .ActivateHole(_entity.AccessBuildButtonRect, 1);
                            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();

                            // At a count of 4, a second ActivateHole call on the same tick passes
                            // the close button's rect after the build button's.
                            if (currentCount == 4)
                            {
                                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>()
                                    .ActivateHole(_entity.CloseBuildButtonRect, 1);
                                SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                            }
                        }
                    }
                }
                else
                {
                    // Building UI hidden: the hole sits over the Build button, which was enabled
                    // just above.
                    SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.BuildButtonRect, 1);
                    SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
                }
            }
            else
            {
                // Moving away from the place unlocks movement and hides the blocker on every tick
                // spent away.
                FirstPersonControl.IsLockMove = false;
                SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            }
        }

        /// <summary>
        /// Handler for BuildUnit.OnTutorBuild; each event adds one to the counter that Execute
        /// reads.
        /// </summary>
        private void AddCount()
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>()
                .IncreaseTutorialStepCounter(StateID);
        }

        /// <summary>
        /// Restores buttons, targets, look target, target finder and movement, removes the path
        /// object and the CanvasGroup, and stops any pending dialog reopen.
        /// </summary>
        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            BuildUnit.OnTutorBuild -= AddCount;
            
            _playerInput.SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            Object.Destroy(_wayNotifObj);
            FirstPersonControl.IsLockMove = false;
            
            if (_openDialogAfterDelay != null)
                _entity.StopCoroutine(_openDialogAfterDelay);
            
            Object.Destroy(_simpleUICanvasGroup);
        }
    }
}
