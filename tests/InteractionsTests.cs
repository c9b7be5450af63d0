/*
 * Drives pickup, chop, build upgrade and delete through the HUD buttons. InteractionsTests uses a
 * player assembled by hand from components, and InteractionsSceneTests does the same in the loaded
 * game scene. In the first class, the constructor builds a fresh shared logic and installs it
 * globally, so the scene components and the test read and change the same inventory. It then
 * registers a HUD prefab, creates the named buttons and assembles the player, in that order.
 * Refusals are checked through the HUD notice text, compared with localized strings. The effects
 * of a press are checked only after frames have run.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using Core.Character.FirstPersonHands;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Tutorial;
using SimpleUI.Inventory;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player as the scene holds it (camera, detector, controls, hands, aim assist), things to use in front of it, and
// the HUD buttons pressed the way the engine's UI delivers a finger.
public class InteractionsTests : EngineTest
{
    /// <summary>
    /// Built fresh for each test, then installed as the global instance so the interactions work on
    /// this logic.
    /// </summary>
    private readonly SharedLogicCore _logic;
    private readonly GameObject _player;
    /// <summary>
    /// The notice Text inside the shown HUD, where each refusal message appears.
    /// </summary>
    private readonly Text _notice;
    /// <summary>
    /// Keyed by the same name written into each CustomButton's _buttonName.
    /// </summary>
    private readonly Dictionary<string, GameObject> _buttons = new Dictionary<string, GameObject>();

    public InteractionsTests()
    {
        _logic = ConcreteSLCreater.CreateNewSharedLogic(null);
        UnitySharedLogic.Instance.SharedLogic = _logic;

        // Kept inactive while Set fills private fields, so none of its components wake before they
        // are wired.
        var hud = Inactive("HUDView");
        var notice = new GameObject("Notice");
        notice.transform.SetParent(hud.transform);
        Set(Set(hud.AddComponent<HUDView>(), "_notice", notice), "_noticeText", notice.AddComponent<Text>());
        Set(hud.GetComponent<HUDView>(), "_noticeIcon", notice.AddComponent<Image>());
        // Registered under the path SimpleUI loads from, so Show<HUDView> creates this prefab. The
        // true argument lets GetComponentInChildren find the notice Text even while it is hidden.
        EngineHost.RegisterPrefab("SimpleUI/HUDView", hud);
        _notice = global::SimpleUI.SimpleUI.Instance.Show<HUDView>().GetComponentInChildren<Text>(true);

        // Each button is activated only after _buttonName is set, so it wakes with its name
        // already in place.
        foreach (var name in new[] { "Interact", "Build", "Delete" })
        {
            _buttons[name] = Inactive(name);
            Set(_buttons[name].AddComponent<CustomButton>(), "_buttonName", name);
            _buttons[name].SetActive(true);
        }

        _player = new GameObject("Player") { tag = "Player" };
        new GameObject("Camera", typeof(Camera)).transform.SetParent(_player.transform);
        _player.AddComponent<Animator>();
        // A LayerMask of -1 has every bit set, so the detector's casts hit every layer.
        Set(_player.AddComponent<InteractionDetector>(), "_castLayers", (LayerMask)(-1));
        _player.AddComponent<FirstPersonControl>();
        _player.AddComponent<FPCharacterAttacker>();
        _player.AddComponent<FPTargetFinder>();
    }

    /// <summary>
    /// Fetched from _logic on every access instead of being stored.
    /// </summary>
    private PlayerInventoryModule Inventory => _logic.Get<PlayerInventoryModule>();

    private static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // A thing with a collider at the position, carrying the given components (added in order).
    private static GameObject Thing(Vector3 position, params Type[] components)
    {
        // The Collider is added when the object is created, before any of the listed components.
        var go = new GameObject("Thing", typeof(Collider));
        go.transform.position = position;
        foreach (var type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    private void Press(string button)
    {
        // Two frames after the click let the press be handled, so the notice and inventory show
        // its result before the asserts.
        EngineHost.Click(_buttons[button]);
        EngineHost.Frames(2);
    }

    private void LookAt(GameObject target)
    {
        // The target finder is switched off so it cannot turn the view away from the forced
        // target; two frames let the detector pick up the new target.
        _player.GetComponent<FPTargetFinder>().enabled = false;
        _player.GetComponent<FirstPersonControl>().SetLookAtTarget(target.transform);
        EngineHost.Frames(2);
    }

    /// <summary>
    /// Expected notices go through the same localization as the game, so the asserts do not depend
    /// on the language.
    /// </summary>
    private static string L(string key) => GameLocalization.Localize(key);

    [Fact]
    public void InteractPicksUpIntoTheInventoryUnlessItIsFull()
    {
        // Placed 2 units ahead on z, in front of the player, which stands at the origin with its
        // default rotation.
        var wood = Thing(new Vector3(0f, 0f, 2f), typeof(InteractableIslandObject), typeof(PickupInteraction));
        wood.GetComponent<InteractableIslandObject>().ItemId = "res_wood";
        wood.GetComponent<InteractableIslandObject>().Count = 3;
        int pickups = 0;
        // The hook is static, so each test assigns its own counter.
        PickupInteraction.OnTutorPickup = () => pickups++;

        // Filling wood to 20 × InventorySize − 2 leaves room for only 2 of the log's 3. The pickup
        // is refused as a whole, so the log stays and the hook never fires.
        Inventory.Add("res_wood", 20 * StoragesModule.InventorySize - 2);
        Press("Interact");
        // Thirty frames give a pickup time to happen, so the asserts that follow show it really
        // did not.
        EngineHost.Frames(30);
        Assert.Equal(L("full_inventory_key"), _notice.text);
        Assert.True(wood);
        Assert.Equal(0, pickups);

        Inventory.Remove("res_wood", 1);
        Press("Interact");
        // Right after the press the log still exists; it is removed only within the next 30
        // frames.
        Assert.True(wood);
        EngineHost.Frames(30);
        Assert.False(wood);
        Assert.Equal(1, pickups);
        // Worked: (20 × InventorySize − 2) − 1 + 3 = 20 × InventorySize, so all 3 pieces were
        // taken.
        Assert.Equal(20 * StoragesModule.InventorySize, Inventory.Count("res_wood"));
    }

    [Fact]
    public void ChopEquipsTheToolChopsWhileInteractIsHeldAndPutsItBack()
    {
        var tree = Thing(new Vector3(0f, 0f, 2f), typeof(ChopInteraction));
        var chop = tree.GetComponent<ChopInteraction>();
        chop.ToolType = ToolTypes.Axe;
        chop.MinToolTier = 1;
        chop.LookAtTarget = tree.transform;
        int chops = 0;
        ChopInteraction.OnTutorChop = () => chops++;
        // One frame lets the tree's components start before the first press.
        EngineHost.Frame();

        Press("Interact");
        // With no axe, the refusal names the missing tool by its localized item name, and chopping
        // never starts.
        Assert.Equal(L("no_have_tool") + " " + L(Definitions.Get<GameItem>("tool_axe").GetNameKey()), _notice.text);
        Assert.False(chop.IsChopping());

        Inventory.Add("tool_axe", 1);
        // A held pointer rather than a click: chopping goes on only while the button stays down.
        EngineHost.PointerDown(_buttons["Interact"]);
        EngineHost.Frames(3);
        Assert.True(chop.IsChopping());
        Assert.True(_logic.Get<EquipmentModule>().IsWeaponEquiped("tool_axe"));
        // While chopping, the target finder is off. Up to 100 frames are allowed for at least 2
        // chops, which shows that chops repeat while the button is held.
        Assert.False(_player.GetComponent<FPTargetFinder>().enabled);
        Assert.True(EngineHost.RunUntil(() => chops >= 2, 100));

        // Releasing stops chopping, unequips the axe back into the inventory (count 1) and turns
        // the target finder on again.
        EngineHost.PointerUp(_buttons["Interact"]);
        EngineHost.Frames(30);
        Assert.False(chop.IsChopping());
        Assert.False(_logic.Get<EquipmentModule>().IsWeaponEquiped("tool_axe"));
        Assert.Equal(1, Inventory.Count("tool_axe"));
        Assert.True(_player.GetComponent<FPTargetFinder>().enabled);
        // After release, 60 more frames must not add a chop, so no chop is still pending.
        int landed = chops;
        EngineHost.Frames(60);
        Assert.Equal(landed, chops);
    }

    private GameObject Build(BuildingUIState mode)
    {
        // The shower exists before the piece and is switched to the mode after it; one frame lets
        // both start. The piece carries both upgrade and remove interactions, so the mode decides
        // which one answers.
        var shower = new GameObject("BuildingShower").AddComponent<BuildingShower>();
        var build = Thing(new Vector3(0f, 0f, 2f), typeof(BuildUnit), typeof(BuildUpgradeInteraction), typeof(BuildRemoveInteraction));
        shower.SetBuildingUIState(mode);
        EngineHost.Frame();
        return build;
    }

    [Fact]
    public void UpgradeIsRefusedWithoutResourcesAndAtTheTopLevel()
    {
        var build = Build(BuildingUIState.Upgrade);
        // 3 wood is not enough: the refusal appears, no wood is taken and the level stays at 1.
        Inventory.Add("res_wood", 3);
        Press("Build");
        Assert.Equal(L("buildingUI_NotEnought"), _notice.text);
        Assert.Equal(3, Inventory.Count("res_wood"));
        Assert.Equal(1, build.GetComponent<BuildUnit>().GetLevel());

        // Interact does nothing in upgrade mode.
        Inventory.Add("res_wood", 1);
        Press("Interact");
        Assert.Equal(1, build.GetComponent<BuildUnit>().GetLevel());
        // With 4 wood, the Build press raises the level from 1 to 2.
        Press("Build");
        Assert.Equal(2, build.GetComponent<BuildUnit>().GetLevel());
        // After 60 frames, a further Build press is refused as already at the top, so level 2 is
        // the top for this piece.
        EngineHost.Frames(60);
        Press("Build");
        Assert.Equal(L("buildingUI_upgradeFull"), _notice.text);
    }

    [Fact]
    public void DeleteModeRemovesFurnitureWhenItFitsThenTheBuild()
    {
        var build = Build(BuildingUIState.Delete);
        // Furniture is made a child of the build, 1.5 units to the side, so the build counts as
        // occupied.
        var furniture = Thing(new Vector3(1.5f, 0f, 2f), typeof(FurnUnit), typeof(FurnRemoveInteraction));
        furniture.transform.SetParent(build.transform);
        // The id is set so that removing the furniture puts a furn_chest item back.
        Set(furniture.GetComponent<FurnUnit>(), "_id", "furn_chest");

        // A build that still holds furniture is refused removal and stays.
        LookAt(build);
        Press("Delete");
        Assert.Equal(L("buildingUI_CantRemoveBuild"), _notice.text);
        Assert.True(build);

        // With wood filled to 20 × InventorySize there is no room for the chest, so removing it is
        // refused; taking 20 wood out frees enough room.
        Inventory.Add("res_wood", 20 * StoragesModule.InventorySize);
        LookAt(furniture);
        Press("Delete");
        Assert.Equal(L("full_inventory_key"), _notice.text);
        Assert.True(furniture);

        Inventory.Remove("res_wood", 20);
        Press("Delete");
        Assert.False(furniture);
        Assert.Equal(1, Inventory.Count("furn_chest"));
        // Once the furniture is gone, BuildModule still lists one container for the build.
        Assert.Single(_logic.Get<BuildModule>().GetContainers());

        LookAt(build);
        Press("Delete");
        Assert.False(build);
        // The container list is checked only after one more frame, once the build's destruction
        // has taken effect.
        EngineHost.Frame();
        Assert.Empty(_logic.Get<BuildModule>().GetContainers());
    }

    [Fact]
    public void UpgradeCheckRunsOnInteract()
    {
        // This interaction posts literal notice strings instead of localized keys; 4 wood moves
        // its check from not enough to enough.
        Thing(new Vector3(0f, 0f, 2f), typeof(BuildUnit), typeof(UpgradeInteraction));
        EngineHost.Frame();
        Press("Interact");
        Assert.Equal("Not enought resources :(", _notice.text);
        Inventory.Add("res_wood", 4);
        Press("Interact");
        Assert.Equal("Enought resources :)", _notice.text);
    }
}

// The scene's things, used with the player's presses once the tutorial is over; the player starts at the origin
// facing the chest, and walks in lanes the aim assist keeps straight.
public class InteractionsSceneTests : GameSceneTest
{
    /// <summary>
    /// Read through the global instance on every access, so each scene start uses whatever logic is
    /// current.
    /// </summary>
    private static PlayerInventoryModule Inventory => UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
    private static InventoryView Window => global::SimpleUI.SimpleUI.Instance.Get<InventoryView>();

    private static GameObject Thing<T>(Func<T, bool> which = null) where T : Component
    {
        // Returns the GameObject of the first component of T that passes the filter; if none
        // matches, Array.Find returns null and reading gameObject throws.
        return Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), t => which == null || which(t)).gameObject;
    }

    [Fact]
    public void TheLogIsPickedUpAndTheIconAndOutlineFollowTheSelection()
    {
        StartScene(TutorialStep.BuildChest + 1);
        var icon = UnityEngine.Object.FindObjectOfType<InteractionImageSwitcher>().GetComponent<Image>();
        var wood = Thing<InteractableIslandObject>(i => i.ItemId == "res_wood");
        // Reading material gives the renderer its own material instance, and the outline colour is
        // read from it.
        var outline = wood.GetComponent<MeshRenderer>().material;

        // At 1.5 on z the log is selected, with the Pickup icon and a green outline; back at −3
        // nothing is selected, the icon is Default and the outline black.
        WalkTo(new Vector3(0, 0, 1.5f));
        Assert.Same(wood.GetComponent<PickupInteraction>(), AbstractInteraction.CurrentSelected);
        Assert.Equal("Pickup", icon.sprite.texture.name);
        Assert.Equal(Color.green, outline.GetColor("_OutlineColor"));
        WalkTo(new Vector3(0, 0, -3));
        Assert.Null(AbstractInteraction.CurrentSelected);
        Assert.Equal("Default", icon.sprite.texture.name);
        Assert.Equal(Color.black, outline.GetColor("_OutlineColor"));

        WalkTo(new Vector3(0, 0, 1.5f));
        Press("Interaction", 30);
        Assert.False(wood);
        Assert.Equal(1, Inventory.Count("res_wood"));
    }

    [Fact]
    public void TheTreeIsChoppedWithTheAxeLyingBesideTheLog()
    {
        StartScene(TutorialStep.BuildChest + 1);
        int chops = 0;
        ChopInteraction.OnTutorChop = () => chops++;
        // The axe is picked up first. The walk then goes right, then forward, in two straight legs
        // to reach the tree.
        WalkTo(new Vector3(0, 0, 4.5f));
        Press("Interaction", 30);
        Assert.Equal(1, Inventory.Count("tool_axe"));

        WalkTo(new Vector3(6, 0, 4.5f));
        WalkTo(new Vector3(6, 0, 9.5f));
        Assert.IsType<ChopInteraction>(AbstractInteraction.CurrentSelected);
        EngineHost.PointerDown(Control("Interaction"));
        // The button is held for up to 60 frames until a chop lands, then released. Resetting the
        // static hook afterwards stops it from counting into this test's local.
        Assert.True(EngineHost.RunUntil(() => chops > 0, 60));
        EngineHost.PointerUp(Control("Interaction"));
        ChopInteraction.OnTutorChop = delegate { };
    }

    [Fact]
    public void TheTraderOpensTheTradePageAndTheChestItsContainerPage()
    {
        StartScene(TutorialStep.BuildChest + 1);
        // Two straight legs to the trader, whose press opens the inventory window on its trade
        // page; the window is closed through its close button before walking on.
        WalkTo(new Vector3(-6, 0, 0));
        WalkTo(new Vector3(-6, 0, 9.5f));
        Press("Interaction");
        Assert.True(Window.gameObject.activeSelf);
        Assert.Equal(InventoryViewContext.Trade, Window.CurrentContext);
        Click(Window.GetCloseBtnRect());

        WalkTo(new Vector3(-6, 0, 7));
        // The chest opens the same window, but on its container page.
        WalkTo(new Vector3(0, 0, 7));
        Press("Interaction");
        Assert.True(Window.gameObject.activeSelf);
        Assert.Equal(InventoryViewContext.Container, Window.CurrentContext);
    }

    // A finger put down on the Touchpad, moved each frame and lifted.
    private static void DragTouchpad(Vector2 move, int frames)
    {
        // One frame between the press and the first drag lets the press be registered first; two
        // frames after the lift let the turn settle.
        EngineHost.PointerDown(Control("Touchpad"));
        EngineHost.Frame();
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Drag(Control("Touchpad"), move);
            EngineHost.Frame();
        }
        EngineHost.PointerUp(Control("Touchpad"));
        EngineHost.Frames(2);
    }

    [Fact]
    public void ADragOnTheTouchpadTurnsThePlayerToTheAxeBehindButNotDuringTheInventoryStep()
    {
        StartScene(TutorialStep.BuildChest + 1);
        var axe = Thing<InteractableIslandObject>(i => i.ItemId == "tool_axe").GetComponent<PickupInteraction>();
        WalkTo(new Vector3(0, 0, 7));
        Assert.NotSame(axe, AbstractInteraction.CurrentSelected);
        // Nine frames of dragging 100 to the right turn the player until the axe behind is
        // selected.
        DragTouchpad(new Vector2(100, 0), 9);
        Assert.Same(axe, AbstractInteraction.CurrentSelected);

        // Reset clears the engine so the second scene starts from nothing; during the inventory
        // step, the same drag leaves the facing unchanged.
        EngineHost.Reset();
        StartScene(TutorialStep.OpenInvetory);
        var facing = Player.transform.forward;
        DragTouchpad(new Vector2(100, 0), 9);
        Assert.Equal(facing, Player.transform.forward);
    }

    // The build menu's entries: the chest, the foundation (the tutorial's piece) and the wall.
    private static BuildingShower Menu => UnityEngine.Object.FindObjectOfType<BuildingShower>();

    private static void Place(int entry)
    {
        // Entries are the children of ScrollView's first child's first child; Accept confirms the
        // chosen one.
        Click(Menu.ScrollView.GetChild(0).GetChild(0).GetChild(entry));
        Click(Menu.AcceptButton);
    }

    private static void Mode(string button)
    {
        // Mode buttons sit under Menu inside the shower; two frames let the mode change take
        // effect.
        Click(Menu.transform.Find("Menu/" + button));
        EngineHost.Frames(2);
    }

    [Fact]
    public void PlacedPiecesAreChargedCountedByTheQuestAndStandAgainAfterARestart()
    {
        StartScene(TutorialStep.BuildChest + 1);
        // The chest is tried first with no build under it and is refused with the need-build
        // notice. The foundation is placed, and then the chest lands on it at (0, 0, 2) as its
        // child. The 2 wood end at zero with two foundations standing.
        Inventory.Add("res_wood", 2);
        Inventory.Add("furn_chest", 1);
        Press("Build");
        Place(0);
        Assert.Equal(GameLocalization.Localize("buildingUI_NeedBuild"), UnityEngine.Object.FindObjectOfType<HUDView>().GetComponentInChildren<Text>(true).text);
        Place(1);
        Place(0);
        var foundation = UnityEngine.Object.FindObjectOfType<BuildUnit>();
        Assert.Equal(new Vector3(0, 0, 2), foundation.transform.position);
        Assert.Same(foundation.transform, UnityEngine.Object.FindObjectOfType<FurnUnit>().transform.parent);
        Assert.Equal(0, Inventory.Count("furn_chest"));
        WalkTo(new Vector3(3, 0, 0));
        Place(1);
        Place(1);
        var second = Assert.Single(UnityEngine.Object.FindObjectsOfType<BuildUnit>(), b => b != foundation).transform.position;
        Assert.Equal(0, Inventory.Count("res_wood"));
        var quests = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();
        // The active build quest must count as completed.
        Assert.True(quests.CheckQuestCompleted(quests.GetActiveQuests().Find(q => q.QuestId == "quest_build")));

        // After Restart the builds come back with IDs 1 and 3, in that order; the second stands
        // where it did, and the chest is again a child of the first at the same spot.
        Restart();
        var builds = UnityEngine.Object.FindObjectsOfType<BuildUnit>();
        Assert.Equal(new[] { 1, 3 }, Array.ConvertAll(builds, b => b.BuildID));
        Assert.Equal(second, builds[1].transform.position);
        Assert.Same(builds[0].transform, UnityEngine.Object.FindObjectOfType<FurnUnit>().transform.parent);
        Assert.Equal(new Vector3(0, 0, 2), UnityEngine.Object.FindObjectOfType<FurnUnit>().transform.position);
    }

    [Fact]
    public void UpgradeAndDeleteModesUpgradeAndTakeDownPiecesAndTheMenuCloses()
    {
        StartScene(TutorialStep.BuildChest + 1);
        // 5 wood covers placing the foundation and upgrading it to level 2, after which none is
        // left. Closing the menu returns it to Hide and hides Accept.
        Inventory.Add("res_wood", 5);
        Inventory.Add("furn_chest", 1);
        Press("Build");
        Place(1);
        var foundation = UnityEngine.Object.FindObjectOfType<BuildUnit>();
        Mode("UpgradeButton");
        Press("Build");
        Assert.Equal(2, foundation.GetLevel());
        Assert.Equal(0, Inventory.Count("res_wood"));
        Click(Menu.CloseButton);
        Assert.Equal(BuildingUIState.Hide, Menu.GetBuildingUIState());
        Assert.False(Menu.AcceptButton.gameObject.activeInHierarchy);

        Press("Build");
        Place(0);
        Mode("DeleteButton");
        // In delete mode, the first Delete takes back the chest and the second removes the
        // foundation, which leaves no containers.
        Press("Delete");
        Assert.Equal(1, Inventory.Count("furn_chest"));
        Press("Delete");
        Assert.False(foundation);
        Assert.Empty(UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().GetContainers());
    }

    [Fact]
    public void AWallIsTakenDownInDeleteModeAndNotByInteractAndStaysDownAfterARestart()
    {
        StartScene(TutorialStep.BuildChest + 1);
        // One wood places the wall (entry 2). The Interaction press leaves it standing, Delete
        // removes it, and it stays gone after Restart.
        Inventory.Add("res_wood", 1);
        Press("Build");
        Place(2);
        Click(Menu.CloseButton);
        var wall = UnityEngine.Object.FindObjectOfType<RemoveInteraction>();
        Press("Interaction", 30);
        Assert.True(wall);

        Press("Build");
        Mode("DeleteButton");
        Press("Delete");
        Assert.False(wall);

        Restart();
        Assert.Null(UnityEngine.Object.FindObjectOfType<RemoveInteraction>());
    }
}
