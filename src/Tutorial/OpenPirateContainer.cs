/*
 * Tutorial step in which the player, with most HUD buttons disabled, walks up to the pirate and
 * opens its container. Enter makes sure an object registered as Pirate_Tutor exists, spawning one
 * at EnemySpawnPlace if the lookup finds none, and turns the camera to its head. A frame later a
 * mentor dialog opens with the rest of SimpleUI faded out by an added CanvasGroup. Each close
 * fades the UI back and arms a 40 second timer that reopens the dialog. Execute advances to
 * GetPirateLoot once the inventory view is showing, and Exit undoes the button, camera and UI
 * changes.
 */
using System;
using System.Collections;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Tutorial
{
    public class OpenPirateContainer : FSMState<TutorialManager, TutorialStep>
    {
        /// <summary>
        /// Animator of the pirate, used here only to find its head bone for the camera's look-at
        /// target.
        /// </summary>
        private Animator _anim;
        private GameObject _playerObj;
        private GameObject _mobObj;
        private CanvasGroup _simpleUICanvasGroup;
        /// <summary>
        /// The pending reminder coroutine, kept so DialogClosed and Exit can stop it and at most
        /// one reminder waits at a time.
        /// </summary>
        private IEnumerator _openDialogAfterDelay;
        /// <summary>
        /// Largest distance, in world units, between player and pirate at which the Interaction
        /// button is highlighted.
        /// </summary>
        private float _targetDistance = 3f;

        public override TutorialStep StateID => TutorialStep.OpenPirateContainer;

        public override void Enter()
        {
            _playerObj = GameObject.FindGameObjectWithTag("Player");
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

            // A pirate that WarStep registered is reused. Only when the lookup returns null is a
            // new one spawned, moved to EnemySpawnPlace, passed through ForceSetDeadWithoutXP and
            // registered, so the lookup that follows finds it.
            if (_entity.GetTargetManager().GetTargetObj("Pirate_Tutor") == null)
            {
                var mobPref = Resources.Load<GameObject>("Mobs/Pirate_Tutor");
                _mobObj = Object.Instantiate(mobPref);
                _mobObj.transform.position = _entity.GetTargetManager()
                    .GetTargetObj("EnemySpawnPlace").transform.position;
                _mobObj.GetComponent<TutorIslandMob>().ForceSetDeadWithoutXP();
                _entity.GetTargetManager().AddUnit("Pirate_Tutor", _mobObj);
            }

            _mobObj = _entity.GetTargetManager().GetTargetObj("Pirate_Tutor");
            _anim = _mobObj.GetComponent<Animator>();

            // The target finder stays off while the camera is pinned to the head bone; Exit turns
            // both back.
            _playerObj.GetComponent<FPTargetFinder>().enabled = false;
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(_anim.GetBoneTransform(HumanBodyBones.Head));
            
            _entity.StartCoroutine(InitDialogsAfterFrame());
        }

        private IEnumerator InitDialogsAfterFrame()
        {
            // Waits one frame, then fades the rest of SimpleUI by adding a CanvasGroup at alpha 0
            // to its root object before the first dialog.
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            _simpleUICanvasGroup.alpha = 0;
            DialogOpen();
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        private void DialogOpen()
        {
            _simpleUICanvasGroup.alpha = 0;
            var title = GameLocalization.Localize("tutorial_mentor_name2");
            var text = GameLocalization.Localize("tutorial_mentor_looting_intro");
            var icon = Resources.Load<Sprite>("Tutorial/amulet");
            // All three callbacks lead to DialogClosed, so however the dialog ends the UI comes
            // back and the reminder is rearmed.
            SimpleUI.Dialog.Show(title, text, icon,
                null, () => { DialogClosed(); },
                () => { DialogClosed(); },
                () => { DialogClosed(); });
        }

        private void DialogClosed()
        {
            _simpleUICanvasGroup.alpha = 1;
            // The previous reminder is stopped first, so closes at 10 s and again at 30 s leave
            // only the one due at 70 s.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            _openDialogAfterDelay = OpenDialogAfterDelay(40f);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        public override void Execute()
        {
            // The Interaction button is highlighted only while something is selected and the
            // player is under 3 units from the pirate; otherwise it is switched off every frame.
            if (AbstractInteraction.CurrentSelected != null &&
                Vector3.Distance(_playerObj.transform.position, _mobObj.transform.position) < _targetDistance)
            {
                _entity.GetButtonsManager().ActiveButtonOn("Interaction", 0.67f);
            }
            else
            {
                _entity.GetButtonsManager().ActiveButtonOff();
            }

            // The step ends on the first frame the inventory view's object is active in the
            // hierarchy.
            if (SimpleUI.SimpleUI.Instance.GetOrCreate<SimpleUI.Inventory.InventoryView>().gameObject
                .activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.GetPirateLoot);
            }
        }

        public override void Exit()
        {
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            _playerObj.GetComponent<FirstPersonControl>().SetLookAtTarget(null);
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            // Stops a pending reminder so it cannot reopen the dialog after the step has ended,
            // then removes the CanvasGroup added in InitDialogsAfterFrame.
            if (_openDialogAfterDelay != null)
            {
                _entity.StopCoroutine(_openDialogAfterDelay);
            }

            Object.Destroy(_simpleUICanvasGroup);
        }
    }
}
