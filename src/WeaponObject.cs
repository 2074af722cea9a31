/*
 * Pickable weapon on the ground that also carries its ammo count.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponObject : PickableObject
{
    public int ammo;
}
