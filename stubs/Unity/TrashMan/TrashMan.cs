// Stand-in for TrashMan (prime31) object pooling: spawn reuses a despawned copy of the prefab or instantiates a new
// one; despawn deactivates the copy, moves it out of its parent and keeps it for the next spawn of that prefab.
using System.Collections.Generic;
using UnityEngine;

public static class TrashMan
{
    static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    sealed class Cleaner : PlayerLoop.ISystem
    {
        public void Update() { }

        public void Reset()
        {
            pools.Clear();
            prefabOf.Clear();
        }
    }

    static TrashMan() { PlayerLoop.AddSystem(new Cleaner()); }

    public static GameObject spawn(GameObject prefab)
    {
        return Take(prefab) ?? Track(prefab, Object.Instantiate(prefab));
    }

    public static GameObject spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var go = Take(prefab);
        if (go == null) return Track(prefab, Object.Instantiate(prefab, position, rotation));
        go.transform.position = position;
        go.transform.rotation = rotation;
        return go;
    }

    /// <summary>Returns a spawned copy to its pool; an object TrashMan did not spawn is destroyed.</summary>
    public static void despawn(GameObject go)
    {
        if (go == null) return;
        if (!prefabOf.TryGetValue(go, out var prefab))
        {
            Debug.LogWarning("TrashMan: " + go.name + " was not spawned by TrashMan; destroying it");
            Object.Destroy(go);
            return;
        }
        go.SetActive(false);
        go.transform.SetParent(null, false);
        if (!pools.TryGetValue(prefab, out var pool)) pools[prefab] = pool = new Stack<GameObject>();
        if (!pool.Contains(go)) pool.Push(go);
    }

    static GameObject Take(GameObject prefab)
    {
        if (prefab == null) throw new System.ArgumentNullException(nameof(prefab), "TrashMan.spawn needs a prefab");
        if (!pools.TryGetValue(prefab, out var pool)) return null;
        while (pool.Count > 0)
        {
            var go = pool.Pop();
            if (go == null) { prefabOf.Remove(go); continue; }
            go.SetActive(true);
            return go;
        }
        return null;
    }

    static GameObject Track(GameObject prefab, GameObject copy)
    {
        copy.SetActive(true);
        prefabOf[copy] = prefab;
        return copy;
    }
}
