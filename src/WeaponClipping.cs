/*
 * Keeps a held weapon from poking through walls by casting a ray along its forward axis. The ray
 * shortens the sprite's y scale when it hits and flags the weapon as inWall so it cannot fire.
 */
using UnityEngine;

public class WeaponClipping : MonoBehaviour
{
    [SerializeField] private LayerMask mask;

    [SerializeField]
    private float castDist = 0.5f;

    [SerializeField]
    private float sizeMult = 3.2f;

    private Weapon weapon;

    private void Awake()
    {
        weapon = GetComponent<Weapon>();
    }

    void Update()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.up, castDist, mask);

        if (hit.collider)
        {
            Vector2 scale = Vector2.one;
            float dist = Vector3.Distance(transform.position, hit.point);
            // The scale is distance times sizeMult, capped at 1. With the defaults, a hit 0.2 away
            // gives 0.64, and any hit from 0.3125 to 0.5 away leaves full length.
            scale.y = Mathf.Clamp(dist * sizeMult, 0, 1);

            transform.localScale = scale;

            weapon.inWall = true;
        }
        else
        {
            transform.localScale = Vector3.one;

            weapon.inWall = false;

        }
    }
}
