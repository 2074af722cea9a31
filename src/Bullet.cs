/*
 * On the first character other than its owner, or world object, that its trigger enters, it deals
 * damage and destroys itself; other colliders let it pass.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public PlayerParams owner;
    public int damage;

    private void OnTriggerEnter2D(Collider2D other)
    {
        PlayerParams player = other.GetComponent<PlayerParams>();
        WorldObject worldObject = other.GetComponent<WorldObject>();

        if (player != null && player != owner)
        {
            player.Damage(damage, owner);
            Destroy(gameObject);
        }
        else if (worldObject != null)
        {
            worldObject.Damage(damage);
            Destroy(gameObject);
        }
    }
}
