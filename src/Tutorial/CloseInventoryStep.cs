/*
 * Keeps the player in place until the inventory window is closed. Enter locks movement. Execute
 * gets or creates the InventoryView, keeps a blocker hole over its close button, and switches to
 * ResourceCollection once the view is inactive in the hierarchy. Exit restores all buttons, hides
 * the blocker and unlocks movement.
 */
using FSM;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Inventory;
using UnityEngine;

namespace Tutorial
{
    public class CloseInventoryStep : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.CloseInventory;

        public override void Enter()
        {
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = true;
        }

        public override void Execute()
        {
            // GetOrCreate is used, so a view is returned even if none has been made yet; the step
            // ends on any tick where that view is inactive.
            var view = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<InventoryView>();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>()
                .ActivateHole(view.GetCloseBtnRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            if (!view.gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.ResourceCollection);
            }
        }

        public override void Exit()
        {
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
        }
    }
}
