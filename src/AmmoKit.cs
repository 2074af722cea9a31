/*
 * Ammo pickup: when a Player collider enters the trigger, the kit's ammo is added to the player's
 * selected weapon. It is only added if PlayerIvent.IsWeapon accepts that weapon's objectType. The
 * kit then disables its collider, plays a destroy animation and removes itself half a second
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AmmoKit : MonoBehaviour
{
    private Animator anim;

    [SerializeField]
    private int ammo = 50;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();

        // Three seconds after spawning, the Rigidbody2D is destroyed, so a kit thrown out with
        // force stops moving and stays put as a trigger.
        Invoke("DisablePhysics", 3);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerIvent playerIvent = collision.GetComponent<PlayerIvent>();
            PlayerWeapons playerWeapons = collision.GetComponent<PlayerWeapons>();

            if (playerIvent != null && playerIvent.IsWeapon(playerWeapons.selectedWeapon.objectType))
            {
                // Passing true adds rather than replaces, and Weapon.SetAmmo clamps the sum to
                // maxAmmo.
                playerWeapons.selectedWeapon.SetAmmo(ammo, true);

                StartCoroutine(IDestroy());
            }
        }
    }

    public void DisablePhysics()
    {
        Destroy(GetComponent<Rigidbody2D>());
    }

    private IEnumerator IDestroy()
    {
        // Disabling the collider first stops a second pickup during the half-second animation.
        GetComponent<Collider2D>().enabled = false;
        anim.Play("DestroyObject");

        yield return new WaitForSeconds(0.5f);

        Destroy(gameObject);
    }
}
