/*
 * Unity component that only holds a reference to an Item.
 */
using UnityEngine;

public class ItemAnimEvents : MonoBehaviour {
    public Item item;
}
