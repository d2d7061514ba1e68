using UnityEngine;

/// <summary>
/// One instance of T: the scene's own, found or made on first use.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _singleton;

    public static T Singleton
    {
        get
        {
            if (_singleton == null)
                _singleton = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
            return _singleton;
        }
    }

    protected virtual void Awake()
    {
        _singleton = (T)this;
    }
}
