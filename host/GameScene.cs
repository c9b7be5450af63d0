// The game scene's objects, as the scene holds them (the scene itself is not written), and the
// prefabs that Resources.Load hands out. Fields that the scene's serializer would set are set here.
using System.Collections.Generic;
using System.Reflection;
using Core.Building;
using Core.Character.AI;
using Core.Character.FirstPersonHands;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using GALMEZA.Billing.Verification;
using Tutorial;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the game scene by hand and fills the private serialized fields of its components
    /// through reflection with Set, Get and Field. RegisterPrefabs must run before Build, because
    /// Build loads "Tutorial/Target" and "Tutorial/Effect" by the paths that RegisterPrefabs gives
    /// them.
    /// </summary>
    public static class GameScene
    {
        // The HUD's controls, by object name, and the CustomButton name that the game reads.
        private static readonly string[][] Controls =
        {
            new[] { "Sneak" }, new[] { "Auto" }, new[] { "Inventory" }, new[] { "Craft" }, new[] { "Shop" },
            new[] { "Aiming" }, new[] { "Interaction", "Interact" }, new[] { "Build", "Build" }, new[] { "FastSlot" },
            new[] { "Quest" }, new[] { "QuestPanel" }, new[] { "Raft" }, new[] { "Touchpad" }, new[] { "Joystick" },
            new[] { "Action", "Attack" }, new[] { "Delete", "Delete" }
        };

        /// <summary>
        /// Creates the prefab templates for the HUD, the tutorial's target, effect and pirate, and
        /// the three build pieces, and registers each under its path. Templates are made with
        /// Inactive, so all their components are added and their fields set before any of them
        /// wakes.
        /// </summary>
        public static void RegisterPrefabs()
        {
            // The HUDView gets a Notice child that carries both a Text and an Image, and the
            // view's private notice fields point at that child.
            var hud = Inactive("HUDView");
            var notice = new GameObject("Notice");
            notice.transform.SetParent(hud.transform);
            var view = hud.AddComponent<HUDView>();
            Set(view, "_notice", notice);
            Set(view, "_noticeText", notice.AddComponent<Text>());
            Set(view, "_noticeIcon", notice.AddComponent<Image>());
            // The object is created with a RectTransform so that the cast on its transform
            // succeeds. A plain GameObject has an ordinary Transform, and the cast would throw.
            view.TutorMoveHole = (RectTransform)new GameObject("TutorMoveHole", typeof(RectTransform)).transform;
            view.TutorMoveHole.SetParent(hud.transform);
            // The icon of what the player would use now, a blank placeholder sprite per kind.
            var icon = new GameObject("InteractionIcon", typeof(Image));
            // The icon lives under the HUD, so each copy of the HUD brings its own switcher.
            icon.transform.SetParent(hud.transform);
            var switcher = icon.AddComponent<InteractionImageSwitcher>();
            Set(switcher, "_interactionImage", icon.GetComponent<Image>());
            // The default entry gets a blank sprite named "Default".
            Set(Get(switcher, "_defaultInteraction"), "_interactionSprite", Blank("Default"));
            // Casting to the non-generic IList lets entries be added without naming their element
            // type, which is only looked up by name below.
            var images = (System.Collections.IList)Get(switcher, "_interactionImages");
            // Adds one entry per IconInteractionType member, each with a blank sprite named after
            // that member. For example, Use gives a texture named "Use" and the interaction type
            // Use.
            foreach (IconInteractionType type in System.Enum.GetValues(typeof(IconInteractionType)))
            {
                // The type "InteractionImage" is looked up in the switcher's assembly with no
                // namespace. If that lookup finds nothing, CreateInstance is handed null and
                // throws.
                var image = System.Activator.CreateInstance(typeof(InteractionImageSwitcher).Assembly.GetType("InteractionImage"));
                Set(image, "_interactionSprite", Blank(type.ToString()));
                Set(image, "_InteractionType", type);
                images.Add(image);
            }
            EngineHost.RegisterPrefab("SimpleUI/HUDView", hud);

            EngineHost.RegisterPrefab("WayNotifier", Inactive("WayNotifier", typeof(WayNotifier)));
            EngineHost.RegisterPrefab("Tutorial/Target", Inactive("Target", typeof(TargetMoverRotator)));
            EngineHost.RegisterPrefab("Tutorial/Effect", Inactive("Effect"));
            // The tutorial pirate gets a collider of radius 1.8, a humanoid tutor input, an
            // Animator and a mob component.
            var pirate = Inactive("Pirate_Tutor", typeof(Collider), typeof(HumanoidTutorInput), typeof(Animator), typeof(TutorIslandMob));
            pirate.GetComponent<Collider>().radius = 1.8f;
            // The Head marker sits 1.6 above the pirate's origin.
            Placed("Head", new Vector3(0, 1.6f, 0)).transform.SetParent(pirate.transform);
            var loot = Selectable(pirate.AddComponent<UseEventInteraction>(), IconInteractionType.Use);
            // The loot interaction starts disabled, so the pirate cannot be looted until it is
            // enabled. Using it opens the inventory on its container page.
            loot.enabled = false;
            OpensContainer(loot);
            EngineHost.RegisterPrefab("Mobs/Pirate_Tutor", pirate);

            // The pieces of the build menu: a foundation, a wall and a chest to stand on a build.
            Piece("build_foundation_1", typeof(BuildUnit), typeof(BuildUpgradeInteraction), typeof(BuildRemoveInteraction));
            // The wall uses the generic upgrade and remove interactions, which need their build
            // type and interaction type set here. The foundation uses its own Build-prefixed
            // interactions, and none of their fields are set.
            var wall = Piece("build_wall_1", typeof(BuildUnit), typeof(UpgradeInteraction), typeof(RemoveInteraction));
            Set(wall.GetComponent<UpgradeInteraction>(), "_buildType", ConcreteSharedLogic.src.Items.BuildType.Wall);
            Set(wall.GetComponent<UpgradeInteraction>(), "_interactionType", InteractionType.Upgrade);
            Set(wall.GetComponent<RemoveInteraction>(), "_interactionType", InteractionType.Destroy);
            // The chest's collider reaches past the build under it, so the aim catches the chest first.
            var chest = Piece("furn_chest", typeof(FurnUnit), typeof(FurnRemoveInteraction));
            // A radius of 0.8 against the default collider's.
            chest.GetComponent<Collider>().radius = 0.8f;
            // The chest's _id matches the id that the piece is registered under.
            Set(chest.GetComponent<FurnUnit>(), "_id", "furn_chest");
        }

        /// <summary>
        /// Builds the game scene's live objects in this order: verification, HUD, build menu,
        /// controls, player, world objects and finally the tutorial. The tutorial comes last
        /// because its managers read the controls, the chest and the build menu.
        /// </summary>
        public static void Build()
        {
            new GameObject("Verify").AddComponent<Verify>();
            new GameObject("BillingVerificator").AddComponent<BillingVerificator>();
            global::SimpleUI.SimpleUI.Instance.Show<HUDView>();
            // The menu is built before the tutorial, which reads its scroll view and buttons.
            var shower = BuildMenu();

            var controls = new List<GameObject>();
            foreach (var control in Controls)
            {
                var go = new GameObject(control[0], typeof(RectTransform));
                // Each control stays inactive while its component and button name are added, and
                // is activated at the end of the loop.
                go.SetActive(false);
                // The joystick's component sits on a Base child that holds a Knob, not on the
                // control object itself.
                if (control[0] == "Joystick")
                {
                    var stick = new GameObject("Base");
                    stick.transform.SetParent(go.transform);
                    new GameObject("Knob").transform.SetParent(stick.transform);
                    stick.AddComponent<CustomJoyStick>();
                }
                else if (control[0] == "Touchpad")
                {
                    go.AddComponent<CustomTouchpad>();
                }
                else
                {
                    // The button name is the second entry if there is one, otherwise the object
                    // name. For example, {"Action", "Attack"} gives "Attack" and {"Sneak"} gives
                    // "Sneak".
                    Set(go.AddComponent<CustomButton>(), "_buttonName", control.Length > 1 ? control[1] : control[0]);
                }
                go.SetActive(true);
                // The list goes to ButtonsManager and is searched by name for Action and Build
                // further down.
                controls.Add(go);
            }

            var player = new GameObject("Player") { tag = "Player" };
            var camera = new GameObject("Camera", typeof(Camera));
            camera.transform.SetParent(player.transform);
            // The camera sits one unit above the player's origin.
            camera.transform.localPosition = Vector3.up;
            player.AddComponent<Animator>();
            // The value -1 sets every bit, so the detector's cast checks all layers.
            Set(player.AddComponent<InteractionDetector>(), "_castLayers", (LayerMask)(-1));
            player.AddComponent<FirstPersonControl>();
            player.AddComponent<FPCharacterAttacker>();
            player.AddComponent<FPTargetFinder>();

            // Things to pick up on the way to the chest: a log and, since crafting is not in these scripts, an axe.
            PickUp("Wood", "res_wood", new Vector3(0, 1, 4));
            // The axe lies past the wood at z 4, on the line toward the chest at z 10.
            PickUp("Axe", "tool_axe", new Vector3(0, 1, 5.5f));
            // The tree can only be chopped with an axe of tier 1 or higher, which the axe pickup
            // supplies.
            var tree = Placed("Tree", new Vector3(6, 1, 12));
            tree.AddComponent<Collider>().radius = 1f;
            var chop = Selectable(tree.AddComponent<ChopInteraction>(), IconInteractionType.Chop);
            chop.LookAtTarget = tree.transform;
            chop.ToolType = ConcreteSharedLogic.src.Items.ToolTypes.Axe;
            chop.MinToolTier = 1;
            // The trader mirrors the tree across x, at -6 against 6.
            var trader = Placed("Trader", new Vector3(-6, 1, 12));
            trader.AddComponent<Collider>();
            Selectable(trader.AddComponent<TraderInteraction>(), IconInteractionType.Trade);
            // This chest is also the tutorial's "StartChest" target.
            var chest = Placed("StartChest", new Vector3(0, 0, 10));
            chest.AddComponent<Collider>();
            OpensContainer(Selectable(chest.AddComponent<UseEventInteraction>(), IconInteractionType.Use));

            // The tutorial object stays inactive until every manager field has been set.
            var tutorial = Inactive("Tutorial");
            var manager = tutorial.AddComponent<TutorialManager>();
            var buttons = tutorial.AddComponent<ButtonsManager>();
            Set(buttons, "_buttons", controls);
            var targets = tutorial.AddComponent<TargetManager>();
            // Both loads use paths registered in RegisterPrefabs.
            Set(targets, "_tutTargetPref", Resources.Load<GameObject>("Tutorial/Target"));
            Set(targets, "_tutEffectPrefs", Resources.Load<GameObject>("Tutorial/Effect"));
            targets.AddUnit("StartChest", chest);
            targets.AddUnit("EnemySpawnPlace", Placed("EnemySpawnPlace", new Vector3(20, 0, 0)));
            // Around has exactly five offsets, so each index from 0 to 4 is valid. For example, i
            // = 2 gives (-20, 0, 0) + (2, 0, 0) = (-18, 0, 0).
            for (var i = 0; i < 5; i++)
            {
                targets.AddUnit("BuildingPlace_" + i, Placed("BuildingPlace_" + i, new Vector3(-20, 0, 0) + Around[i]));
            }
            Set(manager, "_targetManager", targets);
            Set(manager, "_buttonsManager", buttons);
            Set(manager, "_gestureManager", new GameObject("Gestures").AddComponent<GestureManager>());
            Set(manager, "_tutMessageManager", new GameObject("TutMessage").AddComponent<TutMessageManager>());
            Set(manager, "_buildingShower", shower);
            // Find returns null for a missing name, and reading .transform would then throw.
            // Action and Build are both in Controls, and their objects have RectTransforms, so the
            // cast holds.
            manager.AttackButtonRect = (RectTransform)controls.Find(c => c.name == "Action").transform;
            manager.BuildButtonRect = (RectTransform)controls.Find(c => c.name == "Build").transform;
            manager.BuildingScrollViewRect = shower.ScrollView;
            // The button comes from Ui, so it has a RectTransform and the cast succeeds.
            manager.AccessBuildButtonRect = (RectTransform)shower.AcceptButton.transform;
            manager.CloseBuildButtonRect = (RectTransform)shower.CloseButton.transform;
            tutorial.SetActive(true);
        }

        // The building spot and the four places around it where the tutorial's pieces go.
        private static readonly Vector3[] Around =
        {
            Vector3.zero, new Vector3(0, 0, 2), new Vector3(2, 0, 0), new Vector3(0, 0, -2), new Vector3(-2, 0, 0)
        };

        // The build menu: its list, accept, close and mode buttons, and the upgrade and delete panels.
        private static BuildingShower BuildMenu()
        {
            // The shower's children all come from Ui, which gives each a RectTransform under its
            // parent.
            var shower = new GameObject("BuildingUI").AddComponent<BuildingShower>();
            var menu = Ui<Transform>(shower, "Menu");
            shower.ScrollView = Ui<Transform>(menu, "ScrollView");
            // Content is not stored anywhere; it exists only as the Viewport's child.
            Ui<Transform>(Ui<Transform>(shower.ScrollView, "Viewport"), "Content");
            shower.AcceptButton = Ui<Button>(menu, "AcceptButton");
            shower.CloseButton = Ui<Button>(menu, "CloseButton");
            Set(shower, "_upgradeButton", Ui<Button>(menu, "UpgradeButton"));
            Set(shower, "_deleteButton", Ui<Button>(menu, "DeleteButton"));
            Set(shower, "_menu", menu.gameObject);
            // The upgrade and delete panels sit beside the menu, not inside it, and each gets its
            // own icon and text children.
            shower.UpgradeUI = Ui<UpgradeUnitUI>(shower, "UpgradeUI");
            Set(shower.UpgradeUI, "_icon", Ui<Image>(shower.UpgradeUI, "Icon"));
            Set(shower.UpgradeUI, "_title", Ui<Text>(shower.UpgradeUI, "Title"));
            Set(shower.UpgradeUI, "_cost", Ui<Text>(shower.UpgradeUI, "Cost"));
            shower.DeleteUI = Ui<DeleteUnitUI>(shower, "DeleteUI");
            Set(shower.DeleteUI, "_icon", Ui<Image>(shower.DeleteUI, "Icon"));
            Set(shower.DeleteUI, "_title", Ui<Text>(shower.DeleteUI, "Title"));
            return shower;
        }

        /// <summary>
        /// GetComponent comes first because T can be Transform. The new object already has a
        /// RectTransform, and adding a second Transform is not allowed. Ui&lt;Transform&gt; returns
        /// that RectTransform, while Ui&lt;Button&gt; adds a Button.
        /// </summary>
        private static T Ui<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        // A piece's prefab, outlined when selected.
        private static GameObject Piece(string id, params System.Type[] components)
        {
            // The collider is added before the given components, and the outline after them. The
            // piece is registered under BuildManager.PrefabsFolder followed by its id.
            var piece = Inactive(id, typeof(Collider));
            foreach (var component in components)
            {
                piece.AddComponent(component);
            }
            Outlined(piece);
            EngineHost.RegisterPrefab(BuildManager.PrefabsFolder + id, piece);
            return piece;
        }

        private static GameObject Inactive(string name, params System.Type[] components)
        {
            var go = new GameObject(name);
            // Deactivating before any AddComponent keeps the added components from waking while
            // their fields are still unset.
            go.SetActive(false);
            foreach (var component in components)
            {
                go.AddComponent(component);
            }
            return go;
        }

        private static void PickUp(string name, string item, Vector3 position)
        {
            var go = Placed(name, position);
            go.AddComponent<Collider>();
            // ItemId is the item's id, for example "res_wood" or "tool_axe".
            go.AddComponent<InteractableIslandObject>().ItemId = item;
            Selectable(go.AddComponent<PickupInteraction>(), IconInteractionType.Pickup);
        }

        // The HUD's icon for the interaction, and its outline on the object's renderer.
        private static T Selectable<T>(T interaction, IconInteractionType icon) where T : AbstractInteraction
        {
            // Sets the icon the HUD shows for this interaction and outlines its object. It returns
            // the same interaction so that calls can be chained.
            interaction._currentIconInteraction = icon;
            Outlined(interaction.gameObject);
            return interaction;
        }

        private static void Outlined(GameObject go)
        {
            // Adds a new MeshRenderer and makes it the selector's only renderer.
            Set(go.AddComponent<InteractionSelector>(), "_meshRenderers", new[] { go.AddComponent<MeshRenderer>() });
        }

        // The use handler wired in the inspector: the inventory window on its container page.
        private static void OpensContainer(UseEventInteraction interaction)
        {
            ((UseActionEvent)Get(interaction, "_useAction")).AddListener(user =>
                global::SimpleUI.SimpleUI.Instance.GetOrCreate<global::SimpleUI.Inventory.InventoryView>()
                    .Show(global::SimpleUI.Inventory.InventoryViewContext.Container));
        }

        private static Sprite Blank(string name)
        {
            // A 1×1 texture named after the sprite's kind, with the pivot at its bottom-left
            // corner.
            return Sprite.Create(new Texture2D(1, 1) { name = name }, new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero);
        }

        private static GameObject Placed(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            return go;
        }

        private static void Set(object target, string field, object value)
        {
            // Field returns null when no field has that name, so a misspelled name throws here.
            Field(target, field).SetValue(target, value);
        }

        private static object Get(object target, string field)
        {
            return Field(target, field).GetValue(target);
        }

        private static FieldInfo Field(object target, string field)
        {
            // Climbs from the runtime type through its base types. GetField with NonPublic does
            // not return private fields declared on a base class, so each level must be asked in
            // turn.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    // The most derived declaration wins when names repeat.
                    return info;
                }
            }
            return null;
        }
    }
}
