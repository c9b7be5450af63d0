using System;
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using Core.Building;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// Runs the tutorial steps as a state machine. It resumes at the step the save holds, runs
    /// the current step every frame and keeps the helpers the steps reach through _entity.
    /// Steps named only by their TutorialStep value have no class and are passed over.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        [SerializeField] private TargetManager _targetManager;
        [SerializeField] private ButtonsManager _buttonsManager;
        [SerializeField] private GestureManager _gestureManager;
        [SerializeField] private TutMessageManager _tutMessageManager;
        [SerializeField] private BuildingShower _buildingShower;

        /// <summary>
        /// The build menu's scroll view: Viewport, then Content, whose children are the entries.
        /// </summary>
        public Transform BuildingScrollViewRect;
        public RectTransform BuildButtonRect;
        public RectTransform AccessBuildButtonRect;
        public RectTransform CloseBuildButtonRect;
        public RectTransform AttackButtonRect;

        private readonly Dictionary<TutorialStep, FSMState<TutorialManager, TutorialStep>> _states =
            new Dictionary<TutorialStep, FSMState<TutorialManager, TutorialStep>>();
        private FSMState<TutorialManager, TutorialStep> _currentState;
        private TutorialStep _currentStep;

        private TutorialModule Module => UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();

        private IEnumerator Start()
        {
            // The save arrives from the server some frames after the scene starts.
            while (!UnitySharedLogic.Instance.IsInitialized)
            {
                yield return null;
            }

            var states = new FSMState<TutorialManager, TutorialStep>[]
            {
                new MoveControl(), new MoveControlToChest(), new OpenContainer(), new OpenInventoryStep(),
                new CloseInventoryStep(), new ResourceCollection(), new OpenCraftForAxe(), new CloseCraftAfterAxe(),
                new ChopStep(), new WarStep(), new OpenPirateContainer(), new BuildStep(), new OpenCraftForBox(),
                new CloseCraftAfterBox()
            };
            foreach (var state in states)
            {
                state.Init(this);
                _states.Add(state.StateID, state);
            }

            _currentStep = Module.GetCurrentStep();
            Debug.Log("Tutorial resumes at " + _currentStep);
            EnterCurrent();
        }

        private void Update()
        {
            if (_currentState != null)
            {
                _currentState.Execute();
            }
        }

        /// <summary>
        /// Saves the step, then leaves the current one and enters the new one. Steps call it on
        /// every frame until the switch shows, so a call with the current step does nothing.
        /// </summary>
        public void ChangeStep(TutorialStep step)
        {
            if (step == _currentStep)
            {
                return;
            }

            Module.SetCurrentStep(step);
            _currentStep = step;
            if (_currentState != null)
            {
                _currentState.Exit();
            }

            EnterCurrent();
        }

        private void EnterCurrent()
        {
            // A step with no class is passed over, and the next one saved; past the last step the
            // tutorial is over and no step runs.
            while (!_states.TryGetValue(_currentStep, out _currentState) && Enum.IsDefined(typeof(TutorialStep), _currentStep))
            {
                Debug.Log("Tutorial passes over " + _currentStep);
                _currentStep++;
                Module.SetCurrentStep(_currentStep);
            }

            Debug.Log(_currentState != null ? "Tutorial step " + _currentStep : "Tutorial is over");
            if (_currentState != null)
            {
                _currentState.Enter();
            }
        }

        public ButtonsManager GetButtonsManager()
        {
            return _buttonsManager;
        }

        public TargetManager GetTargetManager()
        {
            return _targetManager;
        }

        public GestureManager GetGestureManager()
        {
            return _gestureManager;
        }

        public TutMessageManager GetTutMessageManager()
        {
            return _tutMessageManager;
        }

        public BuildingShower GetBuildingShower()
        {
            return _buildingShower;
        }
    }
}
