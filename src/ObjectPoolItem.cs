/*
 * Serializable settings for one pooled prefab: the prefab, pool size and expansion flag.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPoolItem {

	public GameObject objectToPool;
	public int amountToPool;
	public bool shouldExpand;
}
