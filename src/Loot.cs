/*
 * A serializable pair of a GameObject and an integer chance.
 */
using UnityEngine;

[System.Serializable]
public class Loot
{
    public GameObject lootObject;
    public int chance;
}
