/*
 * Keeps reusable GameObjects in queues, one per key, built from the inspector Pools list. Start
 * makes a container object for each pool holding Size inactive copies of its prefab. GetPoolObject
 * hands one out active and makes a new one if the queue is empty; ReturnPoolObject puts it back
 * inactive. Instance and the dictionaries exist only once Start has run, and any key passed later
 * must belong to a pool, or the dictionary lookups throw.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Pool
{
    public Transform PoolParent;
    public string Key;
    public GameObject Prefab;
    public int Size;
    public bool Parenting;
}

public class ObjectPooler : MonoBehaviour
{
    public static ObjectPooler Instance { get; private set; }
    public List<Pool> Pools;
    public Dictionary<string, Queue<GameObject>> PoolObjectDictionary;
    private Dictionary<string, GameObject> prefabDictionary;
    private Dictionary<string, Transform> parentDictionary;
    private Dictionary<string, Pool> poolDictionary;

    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        PoolObjectDictionary = new Dictionary<string, Queue<GameObject>>();
        prefabDictionary = new Dictionary<string, GameObject>();
        parentDictionary = new Dictionary<string, Transform>();
        poolDictionary = new Dictionary<string, Pool>();


        // Dictionary.Add throws if two pools share a Key.
        foreach (var pool in Pools)
        {
            Queue<GameObject> queue = new Queue<GameObject>();
            GameObject go = new GameObject();
            go.name = pool.Key + "Pool";
            go.transform.parent = pool.PoolParent;

            for (int i = 0; i < pool.Size; i++)
            {
                GameObject obj = Instantiate(pool.Prefab);
                obj.transform.parent = go.transform;
                obj.SetActive(false);
                queue.Enqueue(obj);
            }

            PoolObjectDictionary.Add(pool.Key, queue);
            prefabDictionary.Add(pool.Key, pool.Prefab);
            parentDictionary.Add(pool.Key, go.transform);
            poolDictionary.Add(pool.Key, pool);
        }
    }

    public GameObject GetPoolObject(string key)
    {
        GameObject poolObject;

        if (PoolObjectDictionary[key].Count > 0)
        {
            poolObject = PoolObjectDictionary[key].Dequeue();
            poolObject.SetActive(true);
        }
        else
        {
            // When the queue is empty the pool grows instead of failing, and the new object joins
            // the queue once it is returned.
            poolObject = Instantiate(prefabDictionary[key]);
            poolObject.transform.parent = parentDictionary[key];
        }

        return poolObject;
    }

    public void ReturnPoolObject(string key, GameObject poolObject)
    {
        // Only pools with Parenting move the object back under its container, for example a muzzle
        // effect that was parented to a gun.
        if(poolDictionary[key].Parenting) poolObject.transform.parent = parentDictionary[key];

        // Turns the first child back on, so a child switched off during use is active the next
        // time the object is handed out.
        if (poolObject.transform.childCount > 0) poolObject.transform.GetChild(0).gameObject.SetActive(true);

        PoolObjectDictionary[key].Enqueue(poolObject);
        poolObject.SetActive(false);            
    }
}
