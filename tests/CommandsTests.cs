/*
 * Checks timed commands, the noise query and the one-shot sound against the engine host's clock,
 * driving frames of a fixed quarter second and reading state, progress and callback counts. Two
 * small subclasses expose the base classes' behaviour: a timer that counts its undos and a
 * listener that counts the noises it hears.
 */
using Core.Commands;
using Core.Noize;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CommandsTests : EngineTest
{
    /// <summary>
    /// A quarter second per frame makes a one-second command take four frames.
    /// </summary>
    const float Dt = 0.25f;

    /// <summary>
    /// Begin reaches the protected Init and then starts the timer; Undone counts each time the base
    /// timer undoes itself.
    /// </summary>
    class Timed : TimerCommand
    {
        public int Undone;

        public void Begin(float seconds)
        {
            Init(seconds);
            Execute();
        }

        public override void Undo()
        {
            base.Undo();
            Undone++;
        }
    }

    class Ear : AbstractNoizable
    {
        public int Heard;

        public override void Listen()
        {
            Heard++;
        }
    }

    static Ear MakeEar(Vector3 position)
    {
        var go = new GameObject("ear");
        go.transform.position = position;
        go.AddComponent<Collider>();
        return go.AddComponent<Ear>();
    }

    [Fact]
    public void WaitCompletesAfterItsTime()
    {
        int executed = 0, completed = 0;
        EngineHost.Frame(Dt);
        var wait = CmdWait.Get(new CmdWaitData(1f, () => completed++, () => executed++));
        wait.Execute();

        // Two frames in, the one-second wait reports 0.75 progress with 0.25 seconds left; it
        // completes on the fourth frame after Execute, with the execute callback run on each of
        // the four.
        EngineHost.Frames(2, Dt);
        Assert.Equal(CmdWait.CMDState.Running, wait.CurrentState);
        Assert.Equal(0.75f, wait.Progress);
        Assert.Equal(0.25f, wait.EstimateInSeconds);

        EngineHost.Frame(Dt);
        Assert.Equal(0, completed);
        EngineHost.Frame(Dt);
        Assert.Equal(1, completed);
        Assert.Equal(4, executed);
        Assert.Equal(CmdWait.CMDState.Complete, wait.CurrentState);
        // The Unity == operator reports a destroyed object as null, so the completed wait has been
        // destroyed.
        Assert.True(wait == null);
    }

    [Fact]
    public void WaitFailsWhenItsConditionHolds()
    {
        bool broken = false;
        int completed = 0, failed = 0, executed = 0;
        EngineHost.Frame(Dt);
        var wait = CmdWait.Get(new CmdWaitData(1f, () => completed++, () => executed++, () => failed++, () => broken));
        wait.Execute();
        EngineHost.Frame(Dt);
        broken = true;
        // The break condition is checked per frame: two ticks ran (0.5 seconds) before it held,
        // then the wait failed once and did not complete.
        EngineHost.Frames(10, Dt);

        Assert.Equal(1, failed);
        Assert.Equal(0, completed);
        Assert.Equal(2, executed);
        Assert.Equal(0.5f, wait.ExecutedTime);
        Assert.Equal(CmdWait.CMDState.Fail, wait.CurrentState);
        // A failed wait is not destroyed, unlike the completed one above.
        Assert.True(wait != null);
    }

    [Fact]
    public void PausedWaitResumesOnlyAfterUndo()
    {
        int completed = 0;
        EngineHost.Frame(Dt);
        // destroyAfterComplete false keeps the object alive after completion, checked at the end.
        var wait = CmdWait.Get(new CmdWaitData(1f, () => completed++, destroyAfterComplete: false));
        wait.Execute();
        EngineHost.Frame(Dt);
        wait.Pause();
        var executedTime = wait.ExecutedTime;

        // Execute on a paused wait does not resume it; its elapsed time stays frozen.
        wait.Execute();
        EngineHost.Frames(10, Dt);
        Assert.Equal(CmdWait.CMDState.Paused, wait.CurrentState);
        Assert.Equal(executedTime, wait.ExecutedTime);

        // Undo returns the wait to Inited and zeroes its time, so the next Execute runs the full
        // second again.
        wait.Undo();
        Assert.Equal(CmdWait.CMDState.Inited, wait.CurrentState);
        Assert.Equal(0f, wait.ExecutedTime);
        wait.Execute();
        Assert.True(EngineHost.RunUntil(() => completed == 1, 10, Dt));
        Assert.True(wait != null);
    }

    [Fact]
    public void TimerUndoesItselfOnceItsTimeHasRun()
    {
        var timer = new GameObject("timer").AddComponent<Timed>();
        timer.Begin(1f);
        // Three quarters are not enough for the one-second timer; within ten more frames it undoes
        // itself once.
        EngineHost.Frames(3, Dt);
        Assert.Equal(0, timer.Undone);
        EngineHost.Frames(10, Dt);
        Assert.Equal(1, timer.Undone);

        timer.Execute();
        // With timeScale 0 the timer makes no progress; back at 1, four quarter frames complete
        // the second run.
        Time.timeScale = 0f;
        EngineHost.Frames(10, Dt);
        Assert.Equal(1, timer.Undone);
        Time.timeScale = 1f;
        EngineHost.Frames(4, Dt);
        Assert.Equal(2, timer.Undone);
    }

    [Fact]
    public void NoizeReachesNoizablesWithinRadius()
    {
        var source = new GameObject("source").transform;
        var near = MakeEar(new Vector3(3, 0, 0));
        var far = MakeEar(new Vector3(10, 0, 0));
        var trigger = MakeEar(new Vector3(0, 2, 0));
        trigger.GetComponent<Collider>().isTrigger = true;
        var deaf = MakeEar(new Vector3(0, 0, 2));
        deaf.enabled = false;
        var onChild = MakeEar(new Vector3(0, 0, -20));
        var child = new GameObject("child");
        child.transform.SetParent(onChild.transform);
        child.transform.position = new Vector3(0, 0, -2);
        child.AddComponent<Collider>();
        onChild.GetComponent<Collider>().enabled = false;

        // Radius 4 around the origin: the ear at distance 3 hears; the one at 10 is out of range,
        // a trigger collider and a disabled listener are skipped, and a child's collider within
        // range does not reach the listener on its parent.
        CmdNoize.Get(source, 4f, LayerMask.GetMask("Default")).Execute();

        Assert.Equal(1, near.Heard);
        Assert.Equal(0, far.Heard);
        Assert.Equal(0, trigger.Heard);
        Assert.Equal(0, deaf.Heard);
        Assert.Equal(0, onChild.Heard);
    }

    [Fact]
    public void SoundPlaysAndDestroysItselfAfterTheClip()
    {
        // 44100 samples at 44100 Hz make a one-second clip.
        var clip = AudioClip.Create("splash", 44100, 1, 44100, false);
        var sound = CmdPlaySound.Get(new Vector3(1, 2, 3), clip, false, false, true, true);
        var source = sound.GetComponent<AudioSource>();
        sound.Execute();

        Assert.True(source.isPlaying);
        Assert.Equal(1f, source.spatialBlend);
        Assert.Equal(new Vector3(1, 2, 3), sound.transform.position);
        // The one-second clip keeps the object alive for three quarter frames and it is destroyed
        // on the fourth.
        EngineHost.Frames(3, Dt);
        Assert.True(sound != null);
        EngineHost.Frame(Dt);
        Assert.True(sound == null);
    }
}
