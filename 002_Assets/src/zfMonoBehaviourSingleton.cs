using UnityEngine;

/// <summary>
/// A component that the scene holds once. Every accessor (_, Instance, I, instance) returns that
/// one instance: the one that registered itself in Awake, or else the one found in the scene.
/// </summary>
public class zfMonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T current;

    public static T Instance
    {
        get
        {
            if (current == null)
                current = FindObjectOfType<T>();
            return current;
        }
        set { current = value; }
    }

    public static T _ { get { return Instance; } set { Instance = value; } }

    public static T I { get { return Instance; } set { Instance = value; } }

    public static T instance { get { return Instance; } set { Instance = value; } }

    protected virtual void Awake()
    {
        current = this as T;
    }
}

/// <summary>
/// The sound manager's singleton base: the same single instance as zfMonoBehaviourSingleton.
/// </summary>
public class MonoBehaviourSingleton<T> : zfMonoBehaviourSingleton<T> where T : MonoBehaviour
{
}
