/*
 * Holds a character's five item slots and consumable counts, and keeps the selected slot in step
 * with PlayerWeapons. PickupObject tops up ammo when the picked type matches the selected slot;
 * otherwise it drops the current item and equips the new one. DropObject spawns a loose pickup
 * that carries the ammo of this character's weapon of that type. A medkit use is a five-second
 * coroutine that slows movement, heals 50 capped at 100 and refreshes the UI.
 */
using UnityEngine;
using System.Collections;

public class PlayerIvent : MonoBehaviour
{
    /// <summary>
    /// IsWeapon treats Hand and Empty as non-weapons and the other four as weapons.
    /// </summary>
    public enum ObjectType
    {
        Hand,
        Empty,
        Pistol,
        Automatic,
        Sniper,
        ShootGun
    }

    public ObjectType[] inventory = new ObjectType[5];
    public int bandage;
    public int healthKit;
    public int soda;
    public int pills;

    public int selectedInventoryObject;
    private PlayerWeapons weapons;
    private PlayerMovement movement;
    private PlayerParams playerParams;

    private void Awake()
    {
        weapons = GetComponent<PlayerWeapons>();
        movement = GetComponent<PlayerMovement>();
        playerParams = GetComponent<PlayerParams>();
    }

    public void UpdateUI()
    {
        Debug.Log("UpdateInv");
        GameUI.instance.UpdateUI();
    }

    /// <summary>
    /// Spawns a pickup for each weapon slot. Hand and Empty spawn nothing, and the slots themselves
    /// are not cleared.
    /// </summary>
    public void DropInventory()
    {
        for (int i = 0; i < inventory.Length; i++)
        {
            switch (inventory[i])
            {
                case ObjectType.Hand:
                    break;
                case ObjectType.Pistol:
                    DropObject(ObjectType.Pistol);
                    break;
                case ObjectType.Automatic:
                    DropObject(ObjectType.Automatic);
                    break;
                case ObjectType.Sniper:
                    DropObject(ObjectType.Sniper);
                    break;
                case ObjectType.ShootGun:
                    DropObject(ObjectType.ShootGun);
                    break;
            }
        }
    }

    public void DestroyCurrentObject()
    {
        inventory[selectedInventoryObject] = ObjectType.Hand;
        weapons.ChangeWeapon(ObjectType.Hand);
    }

    public bool IsWeapon(ObjectType type)
    {
        switch (type)
        {
            case ObjectType.Hand:
                return false;
            case ObjectType.Empty:
                return false;
            case ObjectType.Pistol:
                return true;
            case ObjectType.Automatic:
                return true;
            case ObjectType.Sniper:
                return true;
            case ObjectType.ShootGun:
                return true;
            default:
                return false;
        }
    }

    public void PickupObject(PickableObject obj)
    {
        // Same type in the selected slot: only the picked item's ammo is passed to the current
        // weapon, and no drop or swap happens.
        if (inventory[selectedInventoryObject] == obj.objectType)
        {
            if (IsWeapon(obj.objectType))
            {
                var weaponObj = obj as WeaponObject;
                weapons.selectedWeapon.SetAmmo(weaponObj.ammo, true);
            }
        }
        else
        {
            // The old item is dropped before being overwritten so it appears on the ground; a
            // non-weapon drops nothing.
            DropObject(inventory[selectedInventoryObject]);
            inventory[selectedInventoryObject] = obj.objectType;

            // A non-weapon pickup is stored in the slot, but the equipped weapon stays as it was.
            if (IsWeapon(obj.objectType))
            {
                var weaponObj = obj as WeaponObject;
                weapons.ChangeWeapon(obj.objectType);
                weapons.selectedWeapon.SetAmmo(weaponObj.ammo, true);
            }
        }

        UpdateUI();
    }

    public void DropObject(ObjectType type)
    {
        if (IsWeapon(type))
        {
            // Both prefab and ammo come from this character's weapon of that type, so each slot
            // drops its own gun.
            Weapon weapon = System.Array.Find(GetComponentsInChildren<Weapon>(true), w => w.objectType == type);
            GameObject prefab = weapon.dropedWeapon;
            GameObject go = Instantiate(prefab, transform.position, Quaternion.identity);
            go.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-200, 200), Random.Range(-200, 200)));
            go.GetComponent<WeaponObject>().ammo = weapon.ammo;
        }
    }

    public void UsingMedkit()
    {
        // Cancels any medkit already in progress, so a repeated tap restarts the 5-second wait. A
        // kit is consumed only when the wait completes.
        StopAllCoroutines();

        if (healthKit > 0 && playerParams.health < 100)
        {
            StartCoroutine(IUseMedKit());
        }
    }

    private IEnumerator IUseMedKit()
    {
        var savedSpeed = movement.speed;
        movement.speed = 1f;
        UsingUI.instance.Show("MedKit", 5f);
        yield return new WaitForSeconds(5f);

        // A cancelled use never reaches this point, so nothing is spent and no health is gained.
        healthKit--;
        playerParams.health += 50;

        if (playerParams.health > 100)
        {
            playerParams.health = 100;
        }

        GameUI.instance.UpdateUI();
        movement.speed = 2f;
    }
}
