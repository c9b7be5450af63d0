/*
 * Makes the player close the craft window after crafting the axe. Enter opens CraftView and cuts a
 * hole in a modal blocker over its close button. Execute reapplies that hole every tick and
 * switches to Chop once the CraftView object is inactive in the hierarchy, and Exit hides the
 * blocker.
 */
using FSM;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;

namespace Tutorial
{
    public class CloseCraftAfterAxe : FSMState<TutorialManager, TutorialStep>
    {
        public override TutorialStep StateID => TutorialStep.CloseCraftAfterAxe;

        public override void Enter()
        {
            // The Raft button is disabled here but not re-enabled in this state's Exit.
            _entity.GetButtonsManager().DisableButton("Raft");
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<CraftView>();
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>()
                .ActivateHole(SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
        }

        public override void Execute()
        {
            SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<ModalBlockerUI>()
                .ActivateHole(SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().GetCloseButtonRect(), 1);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();

            // Any way the window becomes inactive in the hierarchy ends the step, not just the
            // close button.
            if (!SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<CraftView>().gameObject.activeInHierarchy)
            {
                _entity.ChangeStep(TutorialStep.Chop);
            }
        }

        public override void Exit()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
        }
    }
}
