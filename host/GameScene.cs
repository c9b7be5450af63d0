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
    public static class GameScene
    {
        // The HUD's controls, by object name, and the CustomButton name that the game reads.
        private static readonly string[][] Controls =
        {
            new[] { "Sneak" }, new[] { "Auto" }, new[] { "Inventory" }, new[] { "Craft" }, new[] { "Shop" },
            new[] { "Aiming" }, new[] { "Interaction" }, new[] { "Build", "Build" }, new[] { "FastSlot" },
            new[] { "Quest" }, new[] { "QuestPanel" }, new[] { "Raft" }, new[] { "Touchpad" }, new[] { "Joystick" },
            new[] { "Action", "Interact" }, new[] { "Delete", "Delete" }, new[] { "Attack", "Attack" }
        };

        public static void RegisterPrefabs()
        {
            var hud = Inactive("HUDView");
            var notice = new GameObject("Notice");
            notice.transform.SetParent(hud.transform);
            var view = hud.AddComponent<HUDView>();
            Set(view, "_notice", notice);
            Set(view, "_noticeText", notice.AddComponent<Text>());
            Set(view, "_noticeIcon", notice.AddComponent<Image>());
            view.TutorMoveHole = (RectTransform)new GameObject("TutorMoveHole", typeof(RectTransform)).transform;
            view.TutorMoveHole.SetParent(hud.transform);
            EngineHost.RegisterPrefab("SimpleUI/HUDView", hud);

            EngineHost.RegisterPrefab("WayNotifier", Inactive("WayNotifier", typeof(WayNotifier)));
            EngineHost.RegisterPrefab("Tutorial/Target", Inactive("Target", typeof(TargetMoverRotator)));
            EngineHost.RegisterPrefab("Tutorial/Effect", Inactive("Effect"));
            var pirate = Inactive("Pirate_Tutor", typeof(Collider), typeof(HumanoidTutorInput), typeof(Animator), typeof(TutorIslandMob));
            pirate.AddComponent<UseEventInteraction>().enabled = false;
            EngineHost.RegisterPrefab("Mobs/Pirate_Tutor", pirate);
        }

        public static void Build()
        {
            new GameObject("Verify").AddComponent<Verify>();
            new GameObject("BillingVerificator").AddComponent<BillingVerificator>();
            global::SimpleUI.SimpleUI.Instance.Show<HUDView>();
            var shower = new GameObject("BuildingUI").AddComponent<BuildingShower>();

            var controls = new List<GameObject>();
            foreach (var control in Controls)
            {
                var go = Inactive(control[0]);
                if (control[0] == "Joystick")
                {
                    var stick = new GameObject("Base");
                    stick.transform.SetParent(go.transform);
                    new GameObject("Knob").transform.SetParent(stick.transform);
                    stick.AddComponent<CustomJoyStick>();
                }
                else
                {
                    Set(go.AddComponent<CustomButton>(), "_buttonName", control.Length > 1 ? control[1] : control[0]);
                }
                go.SetActive(true);
                controls.Add(go);
            }

            var player = new GameObject("Player") { tag = "Player" };
            var camera = new GameObject("Camera", typeof(Camera));
            camera.transform.SetParent(player.transform);
            camera.transform.localPosition = Vector3.up;
            player.AddComponent<Animator>();
            Set(player.AddComponent<InteractionDetector>(), "_castLayers", (LayerMask)(-1));
            player.AddComponent<FirstPersonControl>();
            player.AddComponent<FPCharacterAttacker>();
            player.AddComponent<FPTargetFinder>();

            // Something to pick up on the way to the chest.
            var wood = new GameObject("Wood", typeof(Collider));
            wood.transform.position = new Vector3(0, 1, 4);
            wood.AddComponent<InteractableIslandObject>().ItemId = "res_wood";
            wood.AddComponent<PickupInteraction>();

            var tutorial = Inactive("Tutorial");
            var manager = tutorial.AddComponent<TutorialManager>();
            var buttons = tutorial.AddComponent<ButtonsManager>();
            Set(buttons, "_buttons", controls);
            var targets = tutorial.AddComponent<TargetManager>();
            Set(targets, "_tutTargetPref", Resources.Load<GameObject>("Tutorial/Target"));
            Set(targets, "_tutEffectPrefs", Resources.Load<GameObject>("Tutorial/Effect"));
            targets.AddUnit("StartChest", Placed("StartChest", new Vector3(0, 0, 10)));
            targets.AddUnit("EnemySpawnPlace", Placed("EnemySpawnPlace", new Vector3(20, 0, 0)));
            for (var i = 0; i < 5; i++)
            {
                targets.AddUnit("BuildingPlace_" + i, Placed("BuildingPlace_" + i, new Vector3(-20, 0, 2 * i)));
            }
            Set(manager, "_targetManager", targets);
            Set(manager, "_buttonsManager", buttons);
            Set(manager, "_gestureManager", new GameObject("Gestures").AddComponent<GestureManager>());
            Set(manager, "_tutMessageManager", new GameObject("TutMessage").AddComponent<TutMessageManager>());
            Set(manager, "_buildingShower", shower);
            manager.AttackButtonRect = Rect("AttackButton");
            manager.BuildButtonRect = Rect("BuildButton");
            manager.AccessBuildButtonRect = Rect("AccessBuildButton");
            manager.CloseBuildButtonRect = Rect("CloseBuildButton");
            tutorial.SetActive(true);
        }

        private static GameObject Inactive(string name, params System.Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var component in components)
            {
                go.AddComponent(component);
            }
            return go;
        }

        private static GameObject Placed(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            return go;
        }

        private static RectTransform Rect(string name)
        {
            return (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        }

        private static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
        }
    }
}
