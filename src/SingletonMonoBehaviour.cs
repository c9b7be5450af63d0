using UnityEngine;

/// <summary>
/// A component that lives once: Instance returns the live one, finding it or creating it on its
/// own GameObject on demand, so it works before that object's Awake has run. A second copy
/// destroys itself. Subclasses hook Awake through OnAwake.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            if (_instance == null)
            {
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this as T;
        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }
}
