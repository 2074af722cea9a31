/*
 * Shotgun weapon: each allowed shot plays a 3D sound, fires five bullets spread in a fan plus
 * random spread, and uses one round. Firing is gated by the cooldown flag, the ammo count and the
 * wall check, and the weapon is dropped when empty.
 */
using UnityEngine;

public class ShootGun : Weapon
{
    public override void Shoot()
    {
        base.Shoot();

        // allowShoot comes from Weapon.Update's cooldown, and inWall from WeaponClipping's
        // raycast.
        if (allowShoot && ammo > 0 && !inWall)
        {
            if (shootSound != null)
            {
                AudioSource audio = MundoSound.Play(shootSound);

                audio.spatialBlend = 1;
                // The sound sits at the weapon with a fixed z offset. With linear rolloff and the
                // custom curve it is audible up to 7 units away.
                audio.transform.position = transform.position + new Vector3(0, 0, -9.9f);
                audio.rolloffMode = AudioRolloffMode.Linear;
                audio.SetCustomCurve(AudioSourceCurveType.CustomRolloff, soundCurve);
                audio.maxDistance = 7;
            }

            // Cleared right away, so a new shot waits until Weapon.Update counts shootTimer up to
            // shootSpeed again.
            allowShoot = false;

            // Five pellets per shot. The fan offset (2.5 - pellet) * 4 gives 10, 6, 2, -2 and -6
            // degrees on top of the random spread.
            for (int pellet = 0; pellet < 5; pellet++)
            {
                GameObject shootObject = Instantiate(bullet, shootPos.position, transform.rotation);
                Bullet bulletObj = shootObject.GetComponent<Bullet>();
                Rigidbody2D body = shootObject.GetComponent<Rigidbody2D>();

                shootObject.transform.eulerAngles += new Vector3(0, 0, Random.Range(-accuracy, accuracy));
                shootObject.transform.eulerAngles += new Vector3(0, 0, (2.5f - pellet) * 4);
                body.AddForce(shootObject.transform.up * bulletSpeed);

                bulletObj.owner = playerParams;
                bulletObj.damage = damage;

                Destroy(shootObject, liveTime);
            }

            // One round is spent per trigger pull, not per pellet. A weapon with 1 round still
            // fires all five.
            ammo--;

            if (ammo <= 0)
            {
                // At zero ammo the weapon is handed back to the player's PlayerIvent to be
                // removed.
                DropWeapon();
            }
        }
    }
}
