/*
 * Pre-instantiates inactive copies of each pool item as children of this object, then hands them
 * out by activating the first inactive one, growing the pool when an item allows it. Deactivating
 * an object returns it, and enumerating the pooler yields only the active objects. The static
 * instance is set in Awake so other scripts can reach the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ObjectPooler : MonoBehaviour, IEnumerable<GameObject>
{
    public static ObjectPooler instance;
    public List<ObjectPoolItem> itemsToPool;
    public List<GameObject> pooledObjects;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Each item contributes amountToPool inactive copies.
        foreach (ObjectPoolItem item in itemsToPool)
        {
            for (int i = 0; i < item.amountToPool; i++)
            {
                GameObject obj = Instantiate(item.objectToPool, transform);
                obj.SetActive(false);
                pooledObjects.Add(obj);
            }
        }
    }

    /// <summary>
    /// Returns the first pooled object not active in the hierarchy, already activated; callers give
    /// it back by deactivating it.
    /// </summary>
    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (!pooledObjects[i].activeInHierarchy)
            {
                pooledObjects[i].SetActive(true);
                return pooledObjects[i];
            }
        }

        // When none is free, only the first item with shouldExpand gets a new copy, which joins
        // the pool; null is returned if no item may expand.
        foreach (ObjectPoolItem item in itemsToPool)
        {
            if (item.shouldExpand)
            {
                GameObject obj = Instantiate(item.objectToPool, transform);
                obj.SetActive(false);
                pooledObjects.Add(obj);
                // Activated only after being added, so from here it counts as in use.
                obj.SetActive(true);
                return obj;
            }
        }

        return null;
    }

    /// <summary>
    /// Yields only the objects currently in use; one deactivated during enumeration is skipped.
    /// </summary>
    public IEnumerator<GameObject> GetEnumerator()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            if (pooledObjects[i].activeInHierarchy)
            {
                yield return pooledObjects[i];
            }
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
