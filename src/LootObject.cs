/*
 * Breakable world object that, after its base destruction, rolls each Loot entry on its own and
 * throws any spawned item in a random direction.
 */
using UnityEngine;

public class LootObject : WorldObject
{
    [SerializeField]
    private Loot[] loot;

    public override void ObjectDestroyed()
    {
        base.ObjectDestroyed();

        for (int i = 0; i < loot.Length; i++)
        {
            // The roll is (int)(Random.value * 100) against 100 - chance / 2, so chance 40 needs
            // 81 to 100, about 20 percent, half of what WorldGen's roll gives.
            if ((int)(Random.value * 100f) > 100 - loot[i].chance / 2)
            {
                GameObject obj = Instantiate(loot[i].lootObject, transform.position, Quaternion.identity);
                obj.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-200, 200), Random.Range(-200, 200)));
            }
        }
    }
}
