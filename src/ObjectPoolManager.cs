using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps one ObjectPool a prefab under a manager object of the current scene. CreatePooled reuses
/// an inactive copy when one is pooled; DestroyPooled deactivates at once and hands the copy back
/// to its pool. The manager goes with its scene, and IsValid tells whether it still stands.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
    private static ObjectPoolManager m_instance;

    private Dictionary<GameObject, ObjectPool> m_pools = new Dictionary<GameObject, ObjectPool>();
    private Dictionary<GameObject, ObjectPool> m_owners = new Dictionary<GameObject, ObjectPool>();

    public static bool IsValid()
    {
        return m_instance != null;
    }

    private static ObjectPoolManager getInstance
    {
        get
        {
            if (m_instance == null)
                m_instance = new GameObject("ObjectPoolManager").AddComponent<ObjectPoolManager>();
            return m_instance;
        }
    }

    public static GameObject CreatePooled(GameObject prefab, Vector3 vPosition, Quaternion rotation)
    {
        ObjectPoolManager manager = getInstance;
        ObjectPool pool;
        if (!manager.m_pools.TryGetValue(prefab, out pool))
        {
            GameObject poolObject = new GameObject("Pool " + prefab.name);
            poolObject.transform.parent = manager.transform;
            pool = poolObject.AddComponent<ObjectPool>();
            pool.Prefab = prefab;
            manager.m_pools[prefab] = pool;
        }
        GameObject instance = pool.Instanciate(vPosition, rotation);
        manager.m_owners[instance] = pool;
        return instance;
    }

    public static void DestroyPooled(GameObject obj)
    {
        if (obj == null)
            return;
        ObjectPool pool;
        if (m_instance != null && m_instance.m_owners.TryGetValue(obj, out pool))
        {
            // An object already back in its pool is not queued a second time.
            if (obj.activeSelf)
                pool.Recycle(obj);
        }
        else
        {
            Destroy(obj);
        }
    }

    public static void DestroyPooled(GameObject obj, float fDelay)
    {
        if (obj == null)
            return;
        getInstance.StartCoroutine(getInstance.DestroyPooledLater(obj, fDelay));
    }

    private IEnumerator DestroyPooledLater(GameObject obj, float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        DestroyPooled(obj);
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }
}
