/*
 * Runs the tutorial against a scene built in code. TutorialTests wires the tutorial manager, its
 * button, target, gesture, message and building helpers, the HUD controls and the player. It
 * starts the tutorial at a chosen step or from a save, then steps frame by frame with EngineHost,
 * checking which step is reached and what is locked or unlocked on the way. Steps() feeds one
 * theory with a start step, an action and the step expected after it, while other tests cover
 * timers, distances, resuming from a save and target markers. TutorialSceneTests lets the host
 * build the game scene and takes a new player through every step by presses and walking, with a
 * restart midway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using Core.Building;
using Core.Character.AI;
using Core.Character.FirstPersonHands;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using Tutorial;
using UI.PlayerControls;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Views = SimpleUI.SimpleUI;

// The tutorial as the game scene holds it: the manager with its helpers, the HUD controls, the player, the named
// targets and the prefabs the steps load, run frame by frame.
[Collection("Engine")]
public class TutorialTests : EngineTest
{
    /// <summary>
    /// One object is made for each name; every name but Joystick gets a CustomButton with that
    /// name, and ButtonsManager receives the objects in this order.
    /// </summary>
    private static readonly string[] Controls =
    {
        "Sneak", "Auto", "Inventory", "Craft", "Shop", "Aiming", "Interaction", "Build", "FastSlot", "Quest",
        "QuestPanel", "Raft", "Touchpad", "Joystick", "Action"
    };

    private GameObject _player;
    private TargetManager _targets;
    private ButtonsManager _buttons;
    private BuildingShower _shower;

    // Steps still running when a test ends hold these statics.
    public override void Dispose()
    {
        // Puts the statics back to rest: movement unlocked, the tutor callbacks replaced by empty
        // delegates so they can still be invoked, and the vertical axis at zero.
        FirstPersonControl.IsLockMove = false;
        PickupInteraction.OnTutorPickup = delegate { };
        ChopInteraction.OnTutorChop = delegate { };
        BuildUnit.OnTutorBuild = delegate { };
        CustomAxis.AllAxis["Vertical"].SetAxisValue(0);
        base.Dispose();
    }

    /// <summary>
    /// Reads the tutorial module of whatever logic Scene installed on UnitySharedLogic.Instance, so
    /// it follows when a later Scene call replaces that logic.
    /// </summary>
    private static TutorialModule Module => UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>();
    private static TutorialStep Step => Module.GetCurrentStep();

    /// <summary>
    /// The object is parented first and then placed at the world position.
    /// </summary>
    private static GameObject Obj(string name, Vector3 position = default(Vector3), Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Registers the object under the path, so a step that loads that path gets this object.
    /// </summary>
    private static GameObject Prefab(string path, params Type[] components)
    {
        var go = new GameObject(path, components);
        EngineHost.RegisterPrefab(path, go);
        return go;
    }

    // Builds the scene with the save at `step` (or the given save) and runs the frame that starts the tutorial.
    private void Scene(TutorialStep step, byte[] save = null)
    {
        var logic = UnitySharedLogic.Instance;
        // A null save starts a new game. A save brings its own step and counters, so
        // SetCurrentStep is skipped and step goes unused.
        logic.SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(save);
        // Marks the logic ready before any tutorial component wakes.
        logic.IsInitialized = true;
        if (save == null)
        {
            Module.SetCurrentStep(step);
        }

        var hud = Obj("HUD", default(Vector3), Views.Instance.transform).AddComponent<HUDView>();
        // The HUD's move hole is a bare RectTransform; the MoveControl test checks that it is
        // hidden once the step ends.
        hud.TutorMoveHole = (RectTransform)new GameObject("TutorMoveHole", typeof(RectTransform)).transform;

        _player = Obj("Player");
        _player.tag = "Player";
        Obj("Camera", Vector3.up, _player.transform).AddComponent<Camera>();
        _player.AddComponent<FirstPersonControl>();
        _player.AddComponent<FPTargetFinder>();
        _player.AddComponent<FPCharacterAttacker>();
        _player.AddComponent<InteractionDetector>();

        var controls = new List<GameObject>();
        foreach (var name in Controls)
        {
            var control = Obj(name);
            if (name == "Joystick")
            {
                // The joystick gets Base with Knob under it, and CustomJoyStick goes on Base, the
                // control's first child.
                Obj("Knob", default(Vector3), Obj("Base", default(Vector3), control.transform).transform);
                control.transform.GetChild(0).gameObject.AddComponent<CustomJoyStick>();
            }
            else
            {
                // The object is inactive while the component is added, so the component's Awake
                // and OnEnable run only at SetActive(true), after _buttonName is set.
                control.SetActive(false);
                Set(control.AddComponent<CustomButton>(), "_buttonName", name);
                control.SetActive(true);
            }
            controls.Add(control);
        }
        // Attack is made the same way but kept out of ButtonsManager's list; the War case presses
        // it through CustomButton.AllButtons.
        var attack = Obj("Attack");
        attack.SetActive(false);
        Set(attack.AddComponent<CustomButton>(), "_buttonName", "Attack");
        attack.SetActive(true);

        var root = Obj("Tutorial");
        // The root stays inactive until every reference is assigned, so the manager and its
        // helpers wake with all of them in place.
        root.SetActive(false);
        var manager = root.AddComponent<TutorialManager>();
        _buttons = root.AddComponent<ButtonsManager>();
        Set(_buttons, "_buttons", controls);
        _targets = root.AddComponent<TargetManager>();
        Set(_targets, "_tutTargetPref", Prefab("Tutorial/Target", typeof(TargetMoverRotator)));
        Set(_targets, "_tutEffectPrefs", Prefab("Tutorial/Effect"));
        // The chest is at z = 10. In the walking test, z = 6.6 (3.4 away) reaches OpenContainer
        // and z = 5.9 (4.1 away) goes back, so the trigger distance lies between these two.
        _targets.AddUnit("StartChest", Obj("Chest", new Vector3(0, 0, 10)));
        _targets.AddUnit("EnemySpawnPlace", Obj("EnemySpawn", new Vector3(20, 0, 0)));
        for (var i = 0; i < 5; i++)
        {
            _targets.AddUnit("BuildingPlace_" + i, Obj("Place" + i, new Vector3(-20, 0, i)));
        }
        _shower = Obj("BuildingUI").AddComponent<BuildingShower>();
        Set(manager, "_targetManager", _targets);
        Set(manager, "_buttonsManager", _buttons);
        Set(manager, "_gestureManager", Obj("Gestures").AddComponent<GestureManager>());
        Set(manager, "_tutMessageManager", Obj("Message").AddComponent<TutMessageManager>());
        Set(manager, "_buildingShower", _shower);
        manager.AttackButtonRect = (RectTransform)new GameObject("AttackRect", typeof(RectTransform)).transform;

        Prefab("WayNotifier", typeof(WayNotifier));
        var pirate = Prefab("Mobs/Pirate_Tutor", typeof(HumanoidTutorInput), typeof(Animator), typeof(TutorIslandMob));
        // The pirate's use interaction starts disabled; the OpenPirateContainer case checks that
        // it is enabled once the pirate is beaten.
        pirate.AddComponent<UseEventInteraction>().enabled = false;

        root.SetActive(true);
        EngineHost.Frames(2);
    }

    /// <summary>
    /// Null when no mentor dialog is open; tests use it to watch the dialog come and go.
    /// </summary>
    private static Dialog ShownDialog => Object.FindObjectOfType<Dialog>();

    /// <summary>
    /// Reports whether the button's component is enabled, which is what steps switch to lock or
    /// unlock a control.
    /// </summary>
    private bool Enabled(string control) => _buttons.GetButtonObj(control).GetComponent<CustomButton>().enabled;

    [Fact]
    public void MoveControl_MovesOnAfterASecondOfInput_AndTheMentorComesBack40SecondsAfterClosing()
    {
        Scene(TutorialStep.MoveControl);
        var gestures = Object.FindObjectOfType<GestureManager>();
        Assert.True(gestures.IsGestureOnScene());
        Assert.False(Enabled("Craft"));
        // While the mentor dialog is open the Views canvas group is at alpha 0, and closing the
        // dialog brings it back to 1.
        Assert.Equal(0f, Views.Instance.GetComponent<CanvasGroup>().alpha);

        Click(ShownDialog.transform.Find("CloseButton"));
        Assert.Null(ShownDialog);
        Assert.Equal(1f, Views.Instance.GetComponent<CanvasGroup>().alpha);
        // At 30 frames a second, 39 seconds pass with no dialog and the dialog is back within the
        // next 2, which matches the 40 seconds in the test's name.
        EngineHost.Frames(39 * 30);
        Assert.Null(ShownDialog);
        EngineHost.Frames(2 * 30);
        Assert.NotNull(ShownDialog);

        // Half forward input for 55 frames leaves the step unchanged but already removes the
        // gesture; the move to the next step follows within 10 more frames.
        CustomAxis.AllAxis["Vertical"].SetAxisValue(0.5f);
        EngineHost.Frames(55);
        Assert.Equal(TutorialStep.MoveControl, Step);
        Assert.False(gestures.IsGestureOnScene());
        Assert.True(EngineHost.RunUntil(() => Step == TutorialStep.MoveControlToChest, 10));
        Assert.False(Object.FindObjectOfType<HUDView>().TutorMoveHole.gameObject.activeSelf);
    }

    [Fact]
    public void WalkingToTheChest_OpensIt_AndWalkingAwayGoesBack()
    {
        Scene(TutorialStep.MoveControlToChest);
        Assert.NotNull(Object.FindObjectOfType<WayNotifier>());
        _player.transform.position = new Vector3(0, 0, 6.6f);
        // One frame at z = 6.6 reaches OpenContainer and locks movement, and the way notifier is
        // gone one frame later.
        EngineHost.Frame();
        Assert.Equal(TutorialStep.OpenContainer, Step);
        Assert.True(FirstPersonControl.IsLockMove);
        EngineHost.Frame();
        Assert.Null(Object.FindObjectOfType<WayNotifier>());

        // Stepping back to z = 5.9 reverts both the step and the lock.
        _player.transform.position = new Vector3(0, 0, 5.9f);
        EngineHost.Frame();
        Assert.Equal(TutorialStep.MoveControlToChest, Step);
        Assert.False(FirstPersonControl.IsLockMove);

        _player.transform.position = new Vector3(0, 0, 7);
        EngineHost.Frame();
        // Opening the chest's inventory view from z = 7 and waiting 31 frames reaches OpenInvetory
        // and unlocks Inventory.
        Views.Instance.GetOrCreate<InventoryView>().Show(InventoryViewContext.Container);
        EngineHost.Frames(31);
        Assert.Equal(TutorialStep.OpenInvetory, Step);
        Assert.True(Enabled("Inventory"));
    }

    [Fact]
    public void WalkingToTheChest_WithTheMentorClosedJustAfter_BringsBackOnlyTheChestsMentor()
    {
        Scene(TutorialStep.MoveControlToChest);
        _player.transform.position = new Vector3(0, 0, 6.6f);
        EngineHost.Frame();
        // A dialog is open again 10 seconds after the first close and is closed too. Nothing shows
        // in the next 31 seconds, 41 seconds after the first close, so no second return follows.
        Click(ShownDialog.transform.Find("CloseButton"));
        EngineHost.Frames(10 * 30);
        Click(ShownDialog.transform.Find("CloseButton"));
        EngineHost.Frames(31 * 30);
        Assert.Null(ShownDialog);
    }

    [Fact]
    public void Chop_WithNoTreeWithin50_StillShowsTheMentor()
    {
        // The tree is 80 units from the origin, beyond the 50 in the test's name, and is made
        // before Scene so it exists when the step starts.
        var tree = Obj("Tree", new Vector3(0, 0, 80)).AddComponent<ChopInteraction>();
        Scene(TutorialStep.Chop);
        Assert.NotNull(ShownDialog);
        tree.OnFinish();
        EngineHost.Frame();
        Assert.Equal(TutorialStep.War, Step);
    }

    [Fact]
    public void ResourceCollection_ResumedWithThePickupCounted_MovesOnAndLeavesTheUIShown()
    {
        var logic = ConcreteSLCreater.CreateNewSharedLogic(null);
        logic.Get<TutorialModule>().SetCurrentStep(TutorialStep.ResourceCollection);
        // One pickup already counted in the save is enough: the first frame after loading moves to
        // OpenCraftForAxe.
        logic.Get<TutorialModule>().IncreaseTutorialStepCounter(TutorialStep.ResourceCollection);
        logic.UpdateSerializedState();
        Scene(TutorialStep.ResourceCollection, logic.SerializedState);
        EngineHost.Frame();
        Assert.Equal(TutorialStep.OpenCraftForAxe, Step);
        Click(ShownDialog.transform.Find("CloseButton"));
        Click(ShownDialog.transform.Find("CloseButton"));
        // Only canvas groups on the Views root object itself are checked, and each must be back at
        // alpha 1 once both dialogs are closed.
        Assert.All(Views.Instance.GetComponentsInChildren<CanvasGroup>().Where(g => g.gameObject == Views.Instance.gameObject),
            group => Assert.Equal(1f, group.alpha));
    }

    /// <summary>
    /// Each case holds a start step, what the player does there, and the step the theory expects
    /// one frame later. The cases follow the tutorial's order from OpenInvetory to the step after
    /// BuildChest.
    /// </summary>
    public static IEnumerable<object[]> Steps()
    {
        Action<TutorialTests> showCraft = t => Click(t._buttons.GetButtonObj("Craft").transform);
        Action<TutorialTests> closeCraft = t => Click(Views.Instance.Get<CraftView>().GetCloseButtonRect());
        yield return Case(TutorialStep.OpenInvetory, t =>
        {
            // Showing the inventory in the container context does not finish OpenInvetory; the
            // step moves on only when the Inventory button is clicked with the view hidden.
            Views.Instance.GetOrCreate<InventoryView>().Show(InventoryViewContext.Container);
            EngineHost.Frame();
            Assert.Equal(TutorialStep.OpenInvetory, Step);
            Views.Instance.Hide<InventoryView>();
            Click(t._buttons.GetButtonObj("Inventory").transform);
        }, TutorialStep.CloseInventory);
        yield return Case(TutorialStep.CloseInventory,
            t => Click(Views.Instance.Get<InventoryView>().GetCloseBtnRect()), TutorialStep.ResourceCollection);
        yield return Case(TutorialStep.ResourceCollection, t =>
        {
            var wood = Object.FindObjectOfType<PickupInteraction>();
            // The wood placed by the theory carries a target marker, and running its pickup for
            // the player moves the step on within 20 frames.
            Assert.NotNull(wood.GetComponentInChildren<TargetMoverRotator>());
            wood.Run(t._player);
            EngineHost.Frames(20);
        }, TutorialStep.OpenCraftForAxe);
        yield return Case(TutorialStep.OpenCraftForAxe, showCraft, TutorialStep.CloseCraftAfterAxe);
        yield return Case(TutorialStep.CloseCraftAfterAxe, closeCraft, TutorialStep.Chop);
        yield return Case(TutorialStep.Chop, t => Object.FindObjectOfType<ChopInteraction>().OnFinish(), TutorialStep.War);
        yield return Case(TutorialStep.War, t =>
        {
            var mob = t._targets.GetTargetObj("Pirate_Tutor").GetComponent<TutorIslandMob>();
            // The pirate's input stays off until the mentor's Confirm and Back buttons are
            // clicked. The player then stands one unit from it toward -z and holds Attack for up
            // to 150 frames, until the pirate's health reaches 0.
            Assert.False(mob.GetComponent<HumanoidTutorInput>().IsActive);
            Click(ShownDialog.transform.Find("ConfirmButton"));
            Click(ShownDialog.transform.Find("BackButton"));
            Assert.True(mob.GetComponent<HumanoidTutorInput>().IsActive);
            t._player.transform.position = mob.transform.position + Vector3.back;
            EngineHost.PointerDown(CustomButton.AllButtons["Attack"].gameObject);
            Assert.True(EngineHost.RunUntil(() => mob.Health <= 0, 150));
            EngineHost.PointerUp(CustomButton.AllButtons["Attack"].gameObject);
        }, TutorialStep.OpenPirateContainer);
        yield return Case(TutorialStep.OpenPirateContainer, t =>
        {
            var mob = t._targets.GetTargetObj("Pirate_Tutor");
            // Beating the pirate enabled its use interaction, and opening the container inventory
            // then leads to Build.
            Assert.True(mob.GetComponent<UseEventInteraction>().enabled);
            Views.Instance.GetOrCreate<InventoryView>().Show(InventoryViewContext.Container);
        }, TutorialStep.Build);
        yield return Case(TutorialStep.Build, t => t.BuildPieces(), TutorialStep.OpenCraftForBox);
        yield return Case(TutorialStep.OpenCraftForBox, showCraft, TutorialStep.CloseCraftAfterBox);
        yield return Case(TutorialStep.CloseCraftAfterBox, closeCraft, TutorialStep.BuildChest + 1);
    }

    private static object[] Case(TutorialStep step, Action<TutorialTests> act, TutorialStep next)
    {
        return new object[] { step, act, next };
    }

    private void BuildPieces(int pieces = 4)
    {
        // The step enables Build once the player stands on the place.
        _buttons.EnableButton("Build");
        Click(_buttons.GetButtonObj("Build").transform);
        // The build menu raises this for each piece placed.
        for (var i = 0; i < pieces; i++)
        {
            BuildUnit.OnTutorBuild();
        }
        // One frame with the building UI still up leaves the step at Build; hiding the UI lets it
        // finish, which the caller's next frame shows.
        EngineHost.Frame();
        Assert.Equal(TutorialStep.Build, Step);
        _shower.SetBuildingUIState(BuildingUIState.Hide);
    }

    [Theory]
    [MemberData(nameof(Steps))]
    public void EachStep_MovesOnWhenItsJobIsDone_AndRestoresWhatItLocked(TutorialStep step, Action<TutorialTests> act,
        TutorialStep next)
    {
        // What the step before left: a tree near the player, the inventory open.
        Obj("Tree", new Vector3(0, 0, 5)).AddComponent<ChopInteraction>();
        // Wood holding res_wood at (5, 0, 0), for the ResourceCollection case to pick up.
        var wood = Obj("Wood", new Vector3(5, 0, 0));
        wood.AddComponent<InteractableIslandObject>().ItemId = "res_wood";
        wood.AddComponent<PickupInteraction>();
        // The CloseInventory step expects the inventory to be open, so it is shown in the player
        // doll context before the scene starts.
        if (step == TutorialStep.CloseInventory)
        {
            Views.Instance.GetOrCreate<InventoryView>().Show(InventoryViewContext.PlayerDoll);
        }
        Scene(step);
        // Thirty frames with nothing done must not move the step, so each transition checked after
        // act comes from act.
        EngineHost.Frames(30);
        Assert.Equal(step, Step);
        act(this);
        EngineHost.Frame();
        Assert.Equal(next, Step);
        // Only the close-craft steps put the blocker up.
        Assert.Equal(next == TutorialStep.CloseCraftAfterAxe || next == TutorialStep.CloseCraftAfterBox,
            Views.Instance.GetOrCreate<ModalBlockerUI>().gameObject.activeSelf);
    }

    [Fact]
    public void TheStepAndItsCountersSurviveARestart()
    {
        Scene(TutorialStep.Build);
        // Two of the four pieces are placed and counted, and the building UI is shown again before
        // saving so the step stays at Build.
        BuildPieces(2);
        _shower.SetBuildingUIState(BuildingUIState.Build);
        var logic = UnitySharedLogic.Instance.SharedLogic;
        logic.UpdateSerializedState();
        var save = logic.SerializedState;

        EngineHost.Reset();
        // The step passed here is ignored because a save is given; both the step and the counter
        // of 2 come from the save.
        Scene(TutorialStep.MoveControl, save);
        Assert.Equal(TutorialStep.Build, Step);
        Assert.Equal(2, Module.GetTutorialStepCounter(TutorialStep.Build));
        // Two more pieces make four together with the saved two, and the step moves to
        // OpenCraftForBox.
        BuildPieces(2);
        EngineHost.Frame();
        Assert.Equal(TutorialStep.OpenCraftForBox, Step);
    }

    [Fact]
    public void TargetManager_PlacesMarkersAndGroundEffects_AndDeletesThem()
    {
        Scene(TutorialStep.BuildChest + 1);
        var ground = Obj("Ground", new Vector3(3, -1, 3));
        // The ground sits one unit below the tree, on the Island layer and with a collider, for
        // the effect placed under the target.
        ground.layer = LayerMask.NameToLayer("Island");
        ground.AddComponent<Collider>();
        var tree = Obj("Tree", new Vector3(3, 0, 3));

        _targets.CreateTarget(new Vector3(3, 4, 3), tree.transform);
        _targets.CreateTarget(new Vector3(1, 2, 1), null);
        var marker = tree.GetComponentInChildren<TargetMoverRotator>();
        Assert.Contains(Object.FindObjectsOfType<TargetMoverRotator>(), m => m.transform.position == new Vector3(1, 2, 1));
        Assert.Equal(new Vector3(3, 4, 3), marker.transform.position);
        // With a parent given, the marker and the ground effect become its first and second
        // children; the effect keeps x = 3 and lands between the ground at -1 and 0.
        Assert.Equal(2, tree.transform.childCount);
        var effect = tree.transform.GetChild(1);
        Assert.Equal(3f, effect.position.x, 3);
        Assert.True(effect.position.y < 0 && effect.position.y > -1);

        var rotation = marker.transform.rotation;
        EngineHost.Frames(10);
        // Ten frames turn the marker and move it off y = 4.
        Assert.NotEqual(rotation, marker.transform.rotation);
        Assert.NotEqual(4f, marker.transform.position.y);

        _targets.DeleteAllTargets();
        // Destroyed objects are gone only after the frame ends, so a frame runs before children
        // are counted.
        EngineHost.Frame();
        Assert.Equal(0, tree.transform.childCount);
        Assert.Empty(Object.FindObjectsOfType<TargetMoverRotator>());
    }
}

// A new player taken through the tutorial by the player's presses alone, in the game scene the host builds.
public class TutorialSceneTests : GameSceneTest
{
    /// <summary>
    /// Read again each time from UnitySharedLogic.Instance, so it follows the logic in place after
    /// Restart.
    /// </summary>
    private static TutorialStep Step => UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetCurrentStep();
    /// <summary>
    /// Log lines of entered steps, collected from both sessions around the restart.
    /// </summary>
    private readonly List<string> _entered = new List<string>();

    // Runs frames, closing the mentor's dialogs as they come, until the tutorial is at the step.
    private void Until(TutorialStep step, int frames = 300)
    {
        // On each frame any open dialog is closed with its CloseButton before the step is
        // compared, and the failure message names the step reached. One more frame follows
        // success.
        Assert.True(EngineHost.RunUntil(() =>
        {
            var dialog = Object.FindObjectOfType<Dialog>();
            if (dialog != null)
            {
                EngineHost.Click(dialog.transform.Find("CloseButton").gameObject);
            }
            return Step == step;
        }, frames), "at " + Step + ", not " + step);
        EngineHost.Frame();
    }

    private void Entered()
    {
        // Moves the tutorial's step lines out of the engine log, so lines written before Restart
        // are kept.
        _entered.AddRange(EngineHost.LogLines.FindAll(l => l.StartsWith("Tutorial step ")));
        EngineHost.LogLines.Clear();
    }

    [Fact]
    public void ANewPlayerIsTakenThroughEveryStepToTheEnd_AndARestartResumesAtTheSavedStep()
    {
        StartScene(TutorialStep.MoveControl);
        // Walking forward to z = 4 completes MoveControl, and the chest's marker then stands at x
        // = 0, z = 10.
        WalkTo(new Vector3(0, 0, 4));
        Until(TutorialStep.MoveControlToChest);
        Assert.Contains(Object.FindObjectsOfType<TargetMoverRotator>(), m => m.transform.position.x == 0 && m.transform.position.z == 10);
        // z = 7 is 3 from the chest, close enough for OpenContainer.
        WalkTo(new Vector3(0, 0, 7));
        Until(TutorialStep.OpenContainer);
        Press("Interaction");
        Until(TutorialStep.OpenInvetory);
        Click(Views.Instance.Get<InventoryView>().GetCloseBtnRect());
        Press("Inventory");
        Until(TutorialStep.CloseInventory);
        Click(Views.Instance.Get<InventoryView>().GetCloseBtnRect());
        Until(TutorialStep.ResourceCollection);
        EngineHost.Frames(5);
        Press("Interaction");
        Until(TutorialStep.OpenCraftForAxe);

        // Lines up to this point are collected before Restart; after it, the step comes back from
        // the save.
        Entered();
        Restart();
        Assert.Equal(TutorialStep.OpenCraftForAxe, Step);

        Press("Craft");
        Until(TutorialStep.CloseCraftAfterAxe);
        Click(Views.Instance.Get<CraftView>().GetCloseButtonRect());
        Until(TutorialStep.Chop);
        // Seventy frames pass before the player walks to within 2.5 of the tree, and Interaction
        // is held until the chop finishes the step.
        EngineHost.Frames(70);
        WalkTo(Object.FindObjectOfType<ChopInteraction>().transform.position, 2.5f);
        EngineHost.PointerDown(Control("Interaction"));
        Until(TutorialStep.War);
        EngineHost.PointerUp(Control("Interaction"));
        // Checks War again for up to 60 frames after the button is released, closing dialogs as
        // they appear.
        Until(TutorialStep.War, 60);
        WalkTo(Object.FindObjectOfType<TutorIslandMob>().transform.position, 2);
        EngineHost.PointerDown(Control("Action"));
        Until(TutorialStep.OpenPirateContainer);
        EngineHost.PointerUp(Control("Action"));
        EngineHost.Frames(5);
        Press("Interaction");
        Until(TutorialStep.Build);
        // Standing within 1 of BuildingPlace_0 is what enables Build, as BuildPieces notes.
        WalkTo(Object.FindObjectOfType<TargetManager>().GetTargetObj("BuildingPlace_0").transform.position, 1);
        Until(TutorialStep.Build, 30);
        Press("Build");
        var menu = Object.FindObjectOfType<BuildingShower>();
        // The first entry in the build menu's scroll list is picked and accepted four times, the
        // four pieces the step counts; four BuildUnits exist afterward.
        Click(menu.ScrollView.GetChild(0).GetChild(0).GetChild(1));
        for (var i = 0; i < 4; i++)
        {
            Click(menu.AcceptButton);
        }
        Click(menu.CloseButton);
        Until(TutorialStep.OpenCraftForBox);
        Assert.Equal(4, Object.FindObjectsOfType<BuildUnit>().Length);
        Press("Craft");
        Until(TutorialStep.CloseCraftAfterBox);
        Click(Views.Instance.Get<CraftView>().GetCloseButtonRect());
        Until(TutorialStep.BuildChest + 1);

        Entered();
        // Distinct drops repeated lines, so a step logged more than once counts once; each step
        // from MoveControl to CloseCraftAfterBox must appear, in this order.
        Assert.Equal(new[]
        {
            TutorialStep.MoveControl, TutorialStep.MoveControlToChest, TutorialStep.OpenContainer, TutorialStep.OpenInvetory, TutorialStep.CloseInventory,
            TutorialStep.ResourceCollection, TutorialStep.OpenCraftForAxe, TutorialStep.CloseCraftAfterAxe, TutorialStep.Chop,
            TutorialStep.War, TutorialStep.OpenPirateContainer, TutorialStep.Build, TutorialStep.OpenCraftForBox,
            TutorialStep.CloseCraftAfterBox
        }.Select(s => "Tutorial step " + s), _entered.Distinct());
    }
}
