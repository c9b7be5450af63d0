/*
 * Makes the player close the craft window after the box is crafted, with movement locked
 * throughout. Enter opens CraftView, cuts a blocker hole over its close button and locks movement.
 * Execute reapplies that hole every tick and moves to BuildChest once the CraftView object is
 * inactive in the hierarchy. Exit hides the blocker and unlocks movement.
 */
using Core.Audio;
using Core.Building;
using Core.Character.FirstPersonHands;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Database;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Modules.Quest;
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
    public class CloseCraftAfterBox : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.CloseCraftAfterBox;

        public override void Enter()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<CraftView>();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            _entity.GetButtonsManager().DisableButton("Raft");
            
            // Paired with the unlock in Exit; the player cannot move until the window closes.
            FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            // The hole and blocker are set on every tick, not only in Enter, while the window
            // stays open.
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();

            if (!SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.BuildChest);
            }
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            FirstPersonControl.IsLockMove = false;
        }
    }
}
