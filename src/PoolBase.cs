/*
 * Keeps pooled objects by type name under a pool root. Add registers a type with its prefab
 * Resources/Pool/<name> and makes count inactive copies; spawnAtPoint switches on a free copy at
 * a point, making a new one when all are in use, and returns null for an unknown type. The lookup
 * is rebuilt from a serialized list, so pools made in the editor survive into play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolBase : MonoBehaviour
{
    [Serializable]
    public class PoolItem
    {
        public string name;
        public GameObject prefab;
        public List<GameObject> objects = new List<GameObject>();
    }

    public Dictionary<string, PoolItem> poolList = new Dictionary<string, PoolItem>();
    [SerializeField]
    private List<PoolItem> serializedList = new List<PoolItem>();
    private Transform _root;

    public void CreatePool(GameObject root)
    {
        _root = root.transform;
    }

    public void Add(string name, int count)
    {
        PoolItem item;
        if (!poolList.TryGetValue(name, out item))
        {
            GameObject prefab = Resources.Load<GameObject>("Pool/" + name);
            if (prefab == null)
            {
                Debug.LogWarning("Pool has no prefab Pool/" + name);
                return;
            }
            item = new PoolItem { name = name, prefab = prefab };
            poolList.Add(name, item);
        }
        for (int i = 0; i < count; i++)
        {
            NewObject(item);
        }
    }

    GameObject NewObject(PoolItem item)
    {
        GameObject go = Instantiate(item.prefab);
        go.name = item.name;
        go.transform.SetParent(_root != null ? _root : transform);
        go.SetActive(false);
        item.objects.Add(go);
        return go;
    }

    public GameObject spawnAtPoint(string name, Vector3 point)
    {
        // Read here too, as a caller's Start may run before this pool's.
        if (poolList.Count == 0) ReadFromSerializedList();
        PoolItem item;
        if (!poolList.TryGetValue(name, out item)) return null;
        GameObject go = item.objects.Find(o => o != null && !o.activeSelf) ?? NewObject(item);
        go.transform.position = point;
        go.SetActive(true);
        return go;
    }

    public void CopyToSerializedList()
    {
        serializedList = new List<PoolItem>(poolList.Values);
    }

    public void ReadFromSerializedList()
    {
        poolList.Clear();
        foreach (PoolItem item in serializedList)
        {
            poolList[item.name] = item;
        }
    }
}
