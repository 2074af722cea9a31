/*
 * Base for breakable scenery. Start gives optional random size and rotation. Damage lowers health,
 * plays a shrink toward a scale based on health, spawns hit particles, and below 50 health calls
 * the virtual ObjectDestroyed. ObjectDestroyed spawns destroy particles and removes the object,
 * and LootObject extends it to drop loot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldObject : MonoBehaviour
{
    [Header("Params")]
    [SerializeField]
    private float health = 100;
    [SerializeField]
    private bool isDestructible = true;
    
    [SerializeField]
    private GameObject destroyParticles;
    [SerializeField]
    private GameObject damageParticles;

    [SerializeField]
    private bool randomSize;
    [SerializeField]
    private bool randomRotation;

    [SerializeField]
    private float randomSizePower;

    private bool isDestroyed;

    private void Start()
    {
        if (randomSize)
        {
            // The same offset goes on every axis. With randomSizePower 0.2, a scale of 1 becomes
            // anything from 0.8 to 1.2.
            float s = Random.Range(-randomSizePower, randomSizePower);
            transform.localScale += new Vector3(s, s, s);
        }

        if (randomRotation)
        {
            // The int overload gives whole degrees from -360 to 359.
            transform.Rotate(new Vector3(0, 0, Random.Range(-360, 360)));
        }
    }

    public float Health { get { return health; } }
    

    public virtual void Damage(int dmg)
    {
        if (isDestroyed)
            return;

        if (isDestructible)
        {
            StartCoroutine(IDamage());

            health -= dmg;

            // The limit is 50, not 0. At 100 health, 25-point hits leave 75 and then 50, and the
            // third hit destroys the object.
            if (health < 50)
            {
                isDestroyed = true;
                health = 0;
                ObjectDestroyed();
            }

            // These particles also spawn on the destroying hit, since Destroy only takes effect at
            // the end of the frame.
            if (damageParticles != null)
                Instantiate(damageParticles, transform.position, Quaternion.identity);
        }
        else
        {
            return;
        }
    }

    [ContextMenu("Test Damage")]
    public void TestDamage()
    {
        Damage(25);
    }

    private IEnumerator IDamage()
    {
        while (true)
        {
            // The target scale is health / 100 kept between 0.5 and 1, so 75 health gives 0.75.
            // Each hit starts another coroutine, all moving toward the same target, which also
            // replaces any random size from Start.
            float dmg = Mathf.Clamp(health / 100, 0.5f, 1);
            Vector3 damageSize = Vector3.one * dmg;
            transform.localScale = Vector3.MoveTowards(transform.localScale, damageSize, Time.deltaTime);

            if (transform.localScale == damageSize)
            {
                yield break;
            }

            yield return null;
        }
    }

    public virtual void ObjectDestroyed()
    {
        if(destroyParticles != null)
            Instantiate(destroyParticles, transform.position, Quaternion.identity);

        // Damage sets isDestroyed before calling this, so hits landing in the same frame do not
        // run it twice.
        Destroy(gameObject);
    }
}
