/*
 * Pools GameObjects by name so that frequently created objects are reused instead of being
 * instantiated again. Instantiate takes an object from the queue keyed by the prefab's name,
 * skipping destroyed entries, and otherwise clones the prefab and gives the clone the prefab's
 * name so that Destroy can find its queue. Destroy deactivates and queues any object whose name
 * has a queue, and really destroys the others. A second map caches components per object for the
 * generic Instantiate, and Clear destroys the queued objects and empties both maps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameObject의 Instantiate를 대체.. 자주 사용되는 오브젝트의 재상성성을 줄여
/// GameObjectPool.Instantiate를 문제가 되는 Instantiate를 사용하는 모든 곳 반영하면...
/// </summary>

public class GameObjectPool
{
    /// <summary>
    /// Queues of inactive reusable objects keyed by prefab name; always read through _Pools so the
    /// map is created on first use.
    /// </summary>
    private static Dictionary<string, Queue<GameObject>> _pools;
    /// <summary>
    /// Per-object cache of components keyed by type, so GetComponent runs once for each object and
    /// type.
    /// </summary>
    private static Dictionary<GameObject, Dictionary<Type, Component>> _componentDict;

    private static Dictionary<string, Queue<GameObject>> _Pools
    {
        get
        {
            if (_pools == null)
            {
                _pools = new Dictionary<string, Queue<GameObject>>();
            }
            return _pools;
        }
    }

    private static Dictionary<GameObject, Dictionary<Type, Component>> ComponentDict
    {
        get
        {
            if (_componentDict == null)
            {
                _componentDict = new Dictionary<GameObject, Dictionary<Type, Component>>();
            }
            return _componentDict;
        }
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        #region POOL에 GAMEOBJECT가 들어있는지 확인
        Queue<GameObject> pool = null;
        if (_Pools.ContainsKey(prefab.name))
        {
            pool = _Pools[prefab.name];
        }
        else
        {
            pool = new Queue<GameObject>();
            // Registering an empty queue here is what later lets Destroy pool the clone instead of
            // destroying it.
            _Pools[prefab.name] = pool;
        }

        GameObject obj = null;
        // Entries destroyed elsewhere compare equal to null under Unity's equality, so they are
        // dropped until a live object is found or the queue is empty.
        while (obj == null && pool.Count > 0)
        {
            obj = pool.Dequeue();
        }
        #endregion POOL에 GAMEOBJECT가 들어있는지 확인

        if (obj != null)
        {
            obj.SetActive(true);
        }
        else
        {
            obj = GameObject.Instantiate(prefab);
            // Without this the clone would carry the "(Clone)" suffix and would not match its pool
            // key in Destroy.
            obj.name = prefab.name;
        }

        obj.transform.position = position;
        obj.transform.rotation = rotation;
        return obj;
    }

    public static GameObject Instantiate(GameObject prefab)
    {
        return Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }

    public static T Instantiate<T>(GameObject prefab) where T : Component
    {
        GameObject go = Instantiate(prefab);

        Dictionary<Type, Component> compDict;
        if (ComponentDict.ContainsKey(go) == false)
        {
            compDict = new Dictionary<Type, Component>();
            // The backing field is used directly; it is non-null because ComponentDict was read
            // just above.
            _componentDict.Add(go, compDict);
        }

        Dictionary<Type, Component> componentsByType = _componentDict[go];

        if (componentsByType.ContainsKey(typeof(T)) == false)
        {
            // The lookup result is cached on the first request for this object and type, whether
            // or not the component exists, and reused afterward.
            componentsByType.Add(typeof(T), go.GetComponent<T>());
        }

        T component = componentsByType[typeof(T)] as T;
        if (component == null)
        {
            Debug.LogError("is not contain Componet : " + typeof(T));
            return null;
        }

        return component;
    }

    /// <summary>
    /// pool 안에 있으면 pool에 넣고, 없으면 destroy;
    /// </summary>
    /// <param name="pooled"></param>
    public static void Destroy(GameObject pooled)
    {
        if (_Pools.ContainsKey(pooled.name))
        {
            var pool = _Pools[pooled.name];
            // Queuing an object twice would hand it to two callers, so an object that is already
            // pooled is ignored.
            if (pool.Contains(pooled))
                return;
            pooled.SetActive(false);
            pool.Enqueue(pooled);
        }
        else
        {
            // Objects whose name has no queue, such as those never created through this pool, are
            // destroyed outright.
            GameObject.Destroy(pooled);
        }
    }

    public static void Clear()
    {
        foreach (var que in _Pools.Values)
        {
            while (que.Count > 0)
            {
                GameObject element = que.Dequeue();
                if (element != null)
                {
                    GameObject.Destroy(element);
                }
            }
        }
        _Pools.Clear();
        // The component cache is emptied along with the pools, so objects that are still active
        // lose their cached entries and are looked up again.
        ComponentDict.Clear();
    }

    /// <summary>
    /// Pools에 GameObject를 추가 
    /// </summary>
    /// <param name="key">Pool에 들어갈 Key</param>
    /// <param name="list">넣을 GameObject의 리스트</param>
    public static void AddToPool(string key, List<GameObject> list)
    {
        // A new key takes the list as given, while an existing queue skips objects it already
        // holds; the objects are not deactivated here.
        if (_Pools.ContainsKey(key) == false)
        {
            Queue<GameObject> que = new Queue<GameObject>();
            foreach (GameObject go in list)
            {
                que.Enqueue(go);
            }

            _Pools.Add(key, que);
        }
        else
        {
            Queue<GameObject> que = _Pools[key];
            foreach (GameObject go in list)
            {
                if (que.Contains(go) == false)
                    que.Enqueue(go);
            }
        }
    }
}
