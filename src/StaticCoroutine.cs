using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines on a hidden object kept across scene loads, for code that owns no component.
/// </summary>
public static class StaticCoroutine
{
    private static CoroutineRunner _runner;

    public static Coroutine DoCoroutine(IEnumerator routine)
    {
        if (_runner == null)
        {
            var runnerObject = new GameObject("StaticCoroutine");
            Object.DontDestroyOnLoad(runnerObject);
            _runner = runnerObject.AddComponent<CoroutineRunner>();
        }
        return _runner.StartCoroutine(routine);
    }

    private class CoroutineRunner : MonoBehaviour
    {
    }
}
