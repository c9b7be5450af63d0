using System;
using System.Collections.Generic;
using System.Reflection;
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
using SimpleUI.Inventory;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player as the scene holds it (camera, detector, controls, hands, aim assist), things to use in front of it, and
// the HUD buttons pressed the way the engine's UI delivers a finger.
public class InteractionsTests : EngineTest
{
    private readonly SharedLogicCore _logic;
    private readonly GameObject _player;
    private readonly Text _notice;
    private readonly Dictionary<string, GameObject> _buttons = new Dictionary<string, GameObject>();

    public InteractionsTests()
    {
        _logic = ConcreteSLCreater.CreateNewSharedLogic(null);
        UnitySharedLogic.Instance.SharedLogic = _logic;

        var hud = Inactive("HUDView");
        var notice = new GameObject("Notice");
        notice.transform.SetParent(hud.transform);
        Set(Set(hud.AddComponent<HUDView>(), "_notice", notice), "_noticeText", notice.AddComponent<Text>());
        Set(hud.GetComponent<HUDView>(), "_noticeIcon", notice.AddComponent<Image>());
        EngineHost.RegisterPrefab("SimpleUI/HUDView", hud);
        _notice = global::SimpleUI.SimpleUI.Instance.Show<HUDView>().GetComponentInChildren<Text>(true);

        foreach (var name in new[] { "Interact", "Build", "Delete" })
        {
            _buttons[name] = Inactive(name);
            Set(_buttons[name].AddComponent<CustomButton>(), "_buttonName", name);
            _buttons[name].SetActive(true);
        }

        _player = new GameObject("Player") { tag = "Player" };
        new GameObject("Camera", typeof(Camera)).transform.SetParent(_player.transform);
        _player.AddComponent<Animator>();
        Set(_player.AddComponent<InteractionDetector>(), "_castLayers", (LayerMask)(-1));
        _player.AddComponent<FirstPersonControl>();
        _player.AddComponent<FPCharacterAttacker>();
        _player.AddComponent<FPTargetFinder>();
    }

    private PlayerInventoryModule Inventory => _logic.Get<PlayerInventoryModule>();

    private static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static object Get(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    // A thing with a collider at the position, carrying the given components (added in order).
    private static GameObject Thing(Vector3 position, params Type[] components)
    {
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
        EngineHost.Click(_buttons[button]);
        EngineHost.Frames(2);
    }

    private void LookAt(GameObject target)
    {
        _player.GetComponent<FPTargetFinder>().enabled = false;
        _player.GetComponent<FirstPersonControl>().SetLookAtTarget(target.transform);
        EngineHost.Frames(2);
    }

    private static string L(string key) => GameLocalization.Localize(key);

    [Fact]
    public void LookingAtAnInteractionSelectsItOutlinesItAndShowsItsIcon()
    {
        Sprite defaultIcon = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero), pickupIcon = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        var switcher = new GameObject("Icon", typeof(Image)).AddComponent<InteractionImageSwitcher>();
        Set(switcher, "_interactionImage", switcher.GetComponent<Image>());
        Set(Get(switcher, "_defaultInteraction"), "_interactionSprite", defaultIcon);
        var image = Activator.CreateInstance(typeof(InteractionImageSwitcher).Assembly.GetType("InteractionImage"));
        Set(Set(image, "_interactionSprite", pickupIcon), "_InteractionType", IconInteractionType.Pickup);
        ((System.Collections.IList)Get(switcher, "_interactionImages")).Add(image);

        // Off to the side of the player's view: the aim assist turns the view to it.
        var stone = Thing(new Vector3(1f, 0f, 3f), typeof(MeshRenderer), typeof(PickupInteraction), typeof(InteractionSelector));
        stone.GetComponent<PickupInteraction>()._currentIconInteraction = IconInteractionType.Pickup;
        Set(stone.GetComponent<InteractionSelector>(), "_meshRenderers", new[] { stone.GetComponent<MeshRenderer>() });
        var caught = new List<IInteractiveObject>();
        _player.GetComponent<InteractionDetector>().OnInterectionCatch.AddListener(caught.Add);

        Assert.True(EngineHost.RunUntil(() => AbstractInteraction.CurrentSelected != null, 10));
        EngineHost.Frame();
        Assert.Same(stone.GetComponent<PickupInteraction>(), AbstractInteraction.CurrentSelected);
        Assert.Contains(stone.GetComponent<PickupInteraction>(), caught);
        Assert.Same(pickupIcon, switcher.GetComponent<Image>().sprite);
        Assert.Equal(Color.green, stone.GetComponent<MeshRenderer>().material.GetColor("_OutlineColor"));

        LookAt(new GameObject("Sky") { transform = { position = new Vector3(0f, 0f, -5f) } });
        EngineHost.Frame();
        Assert.Null(AbstractInteraction.CurrentSelected);
        Assert.Same(defaultIcon, switcher.GetComponent<Image>().sprite);
        Assert.Equal(Color.black, stone.GetComponent<MeshRenderer>().material.GetColor("_OutlineColor"));
    }

    [Fact]
    public void InteractPicksUpIntoTheInventoryUnlessItIsFull()
    {
        var stone = Thing(new Vector3(0f, 0f, 2f), typeof(InteractableIslandObject), typeof(PickupInteraction));
        stone.GetComponent<InteractableIslandObject>().ItemId = "res_wood";
        stone.GetComponent<InteractableIslandObject>().Count = 3;
        int pickups = 0;
        PickupInteraction.OnTutorPickup = () => pickups++;

        Inventory.Add("res_wood", 20 * StoragesModule.InventorySize - 2);
        Press("Interact");
        EngineHost.Frames(30);
        Assert.Equal(L("full_inventory_key"), _notice.text);
        Assert.True(stone);
        Assert.Equal(0, pickups);

        Inventory.Remove("res_wood", 1);
        Press("Interact");
        Assert.True(stone);
        EngineHost.Frames(30);
        Assert.False(stone);
        Assert.Equal(1, pickups);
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
        EngineHost.Frame();

        Press("Interact");
        Assert.Equal(L("no_have_tool") + " " + L(Definitions.Get<GameItem>("tool_axe").GetNameKey()), _notice.text);
        Assert.False(chop.IsChopping());

        Inventory.Add("tool_axe", 1);
        EngineHost.PointerDown(_buttons["Interact"]);
        EngineHost.Frames(3);
        Assert.True(chop.IsChopping());
        Assert.True(_logic.Get<EquipmentModule>().IsWeaponEquiped("tool_axe"));
        Assert.False(_player.GetComponent<FPTargetFinder>().enabled);
        Assert.True(EngineHost.RunUntil(() => chops >= 2, 100));

        EngineHost.PointerUp(_buttons["Interact"]);
        EngineHost.Frames(30);
        Assert.False(chop.IsChopping());
        Assert.False(_logic.Get<EquipmentModule>().IsWeaponEquiped("tool_axe"));
        Assert.Equal(1, Inventory.Count("tool_axe"));
        Assert.True(_player.GetComponent<FPTargetFinder>().enabled);
        int landed = chops;
        EngineHost.Frames(60);
        Assert.Equal(landed, chops);
    }

    private GameObject Build(BuildingUIState mode)
    {
        var shower = new GameObject("BuildingShower").AddComponent<BuildingShower>();
        var build = Thing(new Vector3(0f, 0f, 2f), typeof(BuildUnit), typeof(BuildUpgradeInteraction), typeof(BuildRemoveInteraction));
        shower.SetBuildingUIState(mode);
        EngineHost.Frame();
        return build;
    }

    [Fact]
    public void UpgradeModeBuildChargesTheNextLevelBuildsItAndSaves()
    {
        var build = Build(BuildingUIState.Upgrade);
        int built = 0;
        BuildUnit.OnTutorBuild = () => built++;
        Inventory.Add("res_wood", 5);

        Press("Build");
        Assert.Equal(2, build.GetComponent<BuildUnit>().GetLevel());
        Assert.Equal(1, Inventory.Count("res_wood"));
        Assert.Equal(1, built);
        EngineHost.Frames(2);
        Assert.Equal(2, Assert.Single(_logic.Get<BuildModule>().GetContainers()).Level);
    }

    [Fact]
    public void UpgradeIsRefusedWithoutResourcesAndAtTheTopLevel()
    {
        var build = Build(BuildingUIState.Upgrade);
        Inventory.Add("res_wood", 3);
        Press("Build");
        Assert.Equal(L("buildingUI_NotEnought"), _notice.text);
        Assert.Equal(3, Inventory.Count("res_wood"));
        Assert.Equal(1, build.GetComponent<BuildUnit>().GetLevel());

        // Interact does nothing in upgrade mode.
        Inventory.Add("res_wood", 1);
        Press("Interact");
        Assert.Equal(1, build.GetComponent<BuildUnit>().GetLevel());
        Press("Build");
        Assert.Equal(2, build.GetComponent<BuildUnit>().GetLevel());
        EngineHost.Frames(60);
        Press("Build");
        Assert.Equal(L("buildingUI_upgradeFull"), _notice.text);
    }

    [Fact]
    public void DeleteModeRemovesFurnitureWhenItFitsThenTheBuild()
    {
        var build = Build(BuildingUIState.Delete);
        var furniture = Thing(new Vector3(1.5f, 0f, 2f), typeof(FurnUnit), typeof(FurnRemoveInteraction));
        furniture.transform.SetParent(build.transform);
        Set(furniture.GetComponent<FurnUnit>(), "_id", "furn_chest");

        LookAt(build);
        Press("Delete");
        Assert.Equal(L("buildingUI_CantRemoveBuild"), _notice.text);
        Assert.True(build);

        Inventory.Add("res_wood", 20 * StoragesModule.InventorySize);
        LookAt(furniture);
        Press("Delete");
        Assert.Equal(L("full_inventory_key"), _notice.text);
        Assert.True(furniture);

        Inventory.Remove("res_wood", 20);
        Press("Delete");
        Assert.False(furniture);
        Assert.Equal(1, Inventory.Count("furn_chest"));
        Assert.Single(_logic.Get<BuildModule>().GetContainers());

        LookAt(build);
        Press("Delete");
        Assert.False(build);
        EngineHost.Frame();
        Assert.Empty(_logic.Get<BuildModule>().GetContainers());
    }

    [Fact]
    public void TraderUseEventAndUpgradeCheckRunOnInteract()
    {
        var trader = Thing(new Vector3(0f, 0f, 2f), typeof(TraderInteraction));
        Press("Interact");
        Assert.True(global::SimpleUI.SimpleUI.Instance.Get<InventoryView>().gameObject.activeSelf);
        Assert.Equal(InventoryViewContext.Trade, global::SimpleUI.SimpleUI.Instance.Get<InventoryView>().CurrentContext);
        UnityEngine.Object.Destroy(trader);

        var lever = Thing(new Vector3(0f, 0f, 2.5f), typeof(UseEventInteraction));
        GameObject user = null;
        ((UseActionEvent)Get(lever.GetComponent<UseEventInteraction>(), "_useAction")).AddListener(go => user = go);
        EngineHost.Frame();
        Press("Interact");
        Assert.Same(_player, user);
        UnityEngine.Object.Destroy(lever);

        Thing(new Vector3(0f, 0f, 2f), typeof(BuildUnit), typeof(UpgradeInteraction));
        EngineHost.Frame();
        Press("Interact");
        Assert.Equal("Not enought resources :(", _notice.text);
        Inventory.Add("res_wood", 4);
        Press("Interact");
        Assert.Equal("Enought resources :)", _notice.text);
    }
}
