using System;
using System.Reflection;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tutorial;
using UnityEngine;
using Xunit;

// Tests that touch the engine stand-in's static state (objects, time, PlayerPrefs, scenes) run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

// Base for tests in the "Engine" collection (mark the class [Collection("Engine")] too): each test starts and ends
// with a reset engine and its own temporary persistentDataPath.
[Collection("Engine")]
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        EngineHost.Reset();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
    }

    // A tap on the button, and the frame that follows it.
    protected static void Click(Component button)
    {
        EngineHost.Click(button.gameObject);
        EngineHost.Frame();
    }

    // Sets a serialized field, as the scene's serializer would; the field may be private or in a base class.
    protected static T Set<T>(T target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(target, value);
                return target;
            }
        }
        throw new MissingFieldException(field);
    }
}

// The game scene as the host builds it, from a save at the tutorial step given, and the player's hand on its controls.
public abstract class GameSceneTest : EngineTest
{
    protected GameObject Player { get; private set; }

    // A step still running when a test ends holds the lock.
    public override void Dispose()
    {
        Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
        base.Dispose();
    }

    protected void StartScene(TutorialStep step, byte[] save = null)
    {
        Environment.SetEnvironmentVariable("VERIFY_CONFIG_URL", "http://127.0.0.1:9/RaftConfig");
        UnitySharedLogic.Instance.SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(save);
        UnitySharedLogic.Instance.IsInitialized = true;
        if (save == null)
        {
            UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().SetCurrentStep(step);
        }
        Host.GameScene.RegisterPrefabs();
        Host.GameScene.Build();
        Player = GameObject.FindGameObjectWithTag("Player");
        EngineHost.Frames(2);
    }

    // The app closes and starts again from the save as it stands.
    protected void Restart()
    {
        var logic = UnitySharedLogic.Instance.SharedLogic;
        logic.UpdateSerializedState();
        var save = logic.SerializedState;
        EngineHost.Reset();
        StartScene(TutorialStep.MoveControl, save);
    }

    protected static GameObject Control(string name) => UnityEngine.Object.FindObjectOfType<ButtonsManager>().GetButtonObj(name);

    protected static void Press(string control, int frames = 2)
    {
        EngineHost.Click(Control(control));
        EngineHost.Frames(frames);
    }

    // Pushes the joystick toward the place until the player stands within reach of it, or can't move.
    protected bool WalkTo(Vector3 place, float reach = 0.3f)
    {
        var done = EngineHost.RunUntil(() =>
        {
            var way = place - Player.transform.position;
            way.y = 0;
            var push = way.magnitude < reach ? Vector3.zero : way.normalized;
            CustomInput.CustomAxis.AllAxis["Vertical"].SetAxisValue(Vector3.Dot(Player.transform.forward, push));
            CustomInput.CustomAxis.AllAxis["Horizontal"].SetAxisValue(Vector3.Dot(Player.transform.right, push));
            return push == Vector3.zero || Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove;
        }, 600);
        EngineHost.Frame();
        return done;
    }
}
