/*
 * Drives a computer-controlled character each physics step by choosing a goal direction and
 * rotation and feeding them into its Rigidbody2D. FixedUpdate picks one of three modes in priority
 * order. Outside the pseudo zone the bot heads for the zone marker. After SuperMove it makes a
 * two-second dash. Otherwise it runs per-type wander-and-fight logic, where ClosestTarget finds
 * the nearest collider on targetLayer within 20 units and the bot shoots at it. Awake schedules
 * timed calls: repositioning near other players, and for non-zombies weapon upgrades and ammo
 * refills; zombies instead spend five seconds blinking and immovable.
 */
using UnityEngine;
using System.Collections;

public class PlayerAI : MonoBehaviour
{
    /// <summary>
    /// Camper has no branch in SuperMove, ClosestTarget or the fighting logic, so it only heads for
    /// the zone and otherwise slows to a stop. Normal and Friend share one path. Zombie differs by
    /// never backing away and by the spawn blink.
    /// </summary>
    public enum BotType
    {
        Camper,
        Normal,
        Zombie,
        Friend
    }

    public BotType botType = BotType.Normal;
    public GameObject target;
    /// <summary>
    /// Refreshed only in ReTarget. When it is null, the dead-target check in FixedUpdate is skipped
    /// and the bot keeps chasing the same object.
    /// </summary>
    private PlayerParams targetParam;
    public float speed = 2f;
    /// <summary>
    /// Goal point, rewritten every 5 seconds, on SuperMove and on target death, and forced to the
    /// zone marker while the bot is outside the pseudo zone.
    /// </summary>
    private Vector3 movePos;
    /// <summary>
    /// Both timers grow by Time.deltaTime in FixedUpdate; this one resets after 5 seconds,
    /// newTargetTimer after 3.
    /// </summary>
    public float newPosTimer;
    private float newTargetTimer;
    private PlayerParams playerParams;
    private PlayerIvent playerIvent;
    private PlayerWeapons playerWeapons;
    private Rigidbody2D rb;

    /// <summary>
    /// Counts dash time while superMove is set; at over 2 seconds both are cleared.
    /// </summary>
    public float superMoveTimer;
    private bool allowAttack;
    public bool superMove;

    public LayerMask targetLayer;

    public void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        playerParams = GetComponent<PlayerParams>();
        playerWeapons = GetComponent<PlayerWeapons>();
        playerIvent = GetComponent<PlayerIvent>();

        // The integer overload of Random.Range excludes its upper bound, so each axis offset is a
        // whole number from -10 to 9.
        movePos = transform.position + new Vector3(Random.Range(-10, 10), Random.Range(-10, 10));
        // First RePosition runs 30 seconds after Awake, then every 8 seconds.
        InvokeRepeating("RePosition", 30f, 8f);

        // Zombies get no scheduled weapons or ammo refills.
        if (botType != BotType.Zombie)
        {
            Invoke("SetSmallWeapons", 20f);
            Invoke("SetBigWeapons", 40f);
            InvokeRepeating("SetAmmo", 30f, 8f);
        }
        else
        {
            StartCoroutine(IBlinking());
        }
    }

    public void RePosition()
    {
        // Bots more than 20 units from the human player are moved to a random point within 20
        // units of a random entry in players, which keeps them near the action; with no one left in
        // players they stay.
        float dis = Vector3.Distance(transform.position, GameController.instance.player.transform.position);

        if (dis > 20f && GameController.instance.players.Count > 0)
        {
            GameObject go = GameController.instance.players[Random.Range(0, GameController.instance.players.Count)];
            Vector2 rand = Random.insideUnitCircle;
            transform.position = go.transform.position + new Vector3(rand.x, rand.y, 0f) * 20f;
        }
    }

    /// <summary>
    /// For about five seconds the body is kinematic and speed is 0, so the bot neither moves nor
    /// gets pushed. Sprite alpha pulses as |sin(4t)|, one fade cycle every π/4 ≈ 0.79 s. Afterwards
    /// it restores white sprites, a dynamic body and speed 2.
    /// </summary>
    private IEnumerator IBlinking()
    {
        GetComponent<Rigidbody2D>().isKinematic = true;
        speed = 0f;
        SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
        float delay = 0f;

        while (true)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(Time.time * 4f)));
            }

            // yield return null resumes once per frame, so delay sums frame times and the loop
            // ends on the first frame past 5 seconds.
            delay += Time.deltaTime;

            if (delay > 5f)
            {
                break;
            }

            yield return null;
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].color = Color.white;
        }

        GetComponent<Rigidbody2D>().isKinematic = false;
        speed = 2f;
    }

    public void ReTarget()
    {
        target = ClosestTarget();

        if (target != null)
        {
            targetParam = target.GetComponent<PlayerParams>();
        }
    }

    public Vector3 GetRandomPos(float radius)
    {
        // The offset is flattened from a unit sphere, so it stays within radius in 2D but clusters
        // toward the centre rather than covering the disc evenly.
        Vector3 pos = transform.position + Random.insideUnitSphere * radius;
        pos.z = 0f;
        return pos;
    }

    /// <summary>
    /// Returns the direction's angle plus 270 degrees. For example, (1,0) gives 0+90+180 = 270 and
    /// (0,1) gives 90+90+180 = 360; overall the range is 90 to 450.
    /// </summary>
    public float CalcRotDir(Vector3 dir)
    {
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        angle += 90f;
        return 180f + angle;
    }

    /// <summary>
    /// Only sets the goal and flag; FixedUpdate performs the dash and ends it after 2 seconds.
    /// </summary>
    public void SuperMove()
    {
        if (botType == BotType.Friend || botType == BotType.Normal)
        {
            movePos = GetRandomPos(20f);
            superMove = true;
        }
    }

    public void FixedUpdate()
    {
        Vector3 direction = Vector3.zero;
        float rotation = 0f;
        newTargetTimer += Time.deltaTime;
        newPosTimer += Time.deltaTime;

        // Overrides every other mode, including a pending dash, and sets velocity directly without
        // checking gameState.
        if (!playerParams.inPseudoZone)
        {
            movePos = ZoneController.instance.zoneDebug.transform.position;
            direction = (movePos - transform.position).normalized;
            rotation = CalcRotDir(direction);
            rb.velocity = direction * speed * 1.4f;
            rb.rotation = rotation;
        }
        else if (superMove)
        {
            direction = (movePos - transform.position).normalized;
            rotation = CalcRotDir(direction);
            rb.velocity = direction * speed * 1.4f;
            rb.rotation = rotation;
            // The dash timer only advances inside the zone, so leaving the zone pauses it.
            superMoveTimer += Time.deltaTime;

            if (superMoveTimer > 2f)
            {
                superMove = false;
                superMoveTimer = 0f;
            }
        }
        else
        {
            if (botType == BotType.Normal || botType == BotType.Friend)
            {
                // A new wander point is picked every 5 seconds even while a target is held, but it
                // is only steered toward when there is no target.
                if (newPosTimer > 5f)
                {
                    movePos = GetRandomPos(20f);
                    newPosTimer = 0f;
                }

                if (target == null)
                {
                    if (newTargetTimer > 3f)
                    {
                        ReTarget();
                        newTargetTimer = 0f;
                    }

                    direction = (movePos - transform.position).normalized;
                    rotation = CalcRotDir(direction);
                }
                else
                {
                    // A dead target is dropped for a fresh wander point. The return skips the
                    // velocity update, so last step's velocity carries over once.
                    if (targetParam != null && targetParam.isDead)
                    {
                        movePos = GetRandomPos(20f);
                        target = null;
                        return;
                    }
                    else
                    {
                        direction = (target.transform.position - transform.position).normalized;
                        rotation = CalcRotDir(direction);

                        // Rotation is already computed, so with a gun in hand the bot backs off
                        // within 2 units while still facing the target.
                        if (playerWeapons.selectedWeapon.objectType != PlayerIvent.ObjectType.Hand)
                        {
                            float dis = Vector3.Distance(transform.position, target.transform.position);

                            if (dis < 2f)
                            {
                                direction = -direction;
                            }
                        }

                        direction.Normalize();
                        // Called on every physics step while a target is held; nothing here
                        // throttles it.
                        playerWeapons.selectedWeapon.Shoot();

                        // Rescans every 3 seconds so a closer enemy can replace the current one.
                        if (newTargetTimer > 3f)
                        {
                            ReTarget();
                            newTargetTimer = 0f;
                        }
                    }
                }
            }

            // Same flow as Normal and Friend, except there is no backing off, so a zombie always
            // closes in.
            if (botType == BotType.Zombie)
            {
                if (newPosTimer > 5f)
                {
                    movePos = GetRandomPos(20f);
                    newPosTimer = 0f;
                }

                if (target == null)
                {
                    if (newTargetTimer > 3f)
                    {
                        ReTarget();
                        newTargetTimer = 0f;
                    }

                    direction = (movePos - transform.position).normalized;
                    rotation = CalcRotDir(direction);
                }
                else
                {
                    if (targetParam != null && targetParam.isDead)
                    {
                        movePos = GetRandomPos(20f);
                        target = null;
                        return;
                    }
                    else
                    {
                        direction = (target.transform.position - transform.position).normalized;
                        rotation = CalcRotDir(direction);

                        playerWeapons.selectedWeapon.Shoot();

                        if (newTargetTimer > 3f)
                        {
                            ReTarget();
                            newTargetTimer = 0f;
                        }
                    }
                }
            }

            // Velocity eases toward the goal at a rate of 5 per second instead of snapping, and
            // nothing moves outside InGame. Camper bots keep a zero goal direction here and so slow
            // to a stop.
            if (GameController.instance.gameState == GameController.GameState.InGame)
            {
                rb.velocity = Vector2.Lerp(rb.velocity, direction * speed, Time.deltaTime * 5f);
                rb.rotation = rotation;
            }
        }
    }

    /// <summary>
    /// Compares squared distances to avoid square roots. A tie keeps the earlier collider, and an
    /// empty array returns null.
    /// </summary>
    private GameObject GetClosestEnemy(Collider2D[] enemies)
    {
        GameObject result = null;
        float closestSqrDistance = float.PositiveInfinity;
        Vector3 position = transform.position;

        foreach (Collider2D enemy in enemies)
        {
            Vector3 offset = enemy.transform.position - position;
            float sqrMagnitude = offset.sqrMagnitude;

            if (sqrMagnitude < closestSqrDistance)
            {
                closestSqrDistance = sqrMagnitude;
                result = enemy.gameObject;
            }
        }

        return result;
    }

    /// <summary>
    /// Camper falls through both branches and always gets null.
    /// </summary>
    public GameObject ClosestTarget()
    {
        GameObject result = null;

        if (botType == BotType.Normal || botType == BotType.Friend)
        {
            Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.position, 20f, this.targetLayer);
            result = this.GetClosestEnemy(enemies);
        }

        if (this.botType == BotType.Zombie)
        {
            Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.position, 20f, this.targetLayer);
            result = this.GetClosestEnemy(enemies);
        }

        return result;
    }

    public void AllowAttack()
    {
        allowAttack = true;
    }

    public void SetAmmo()
    {
        // The integer range gives 20 to 39 rounds for whatever weapon is selected at that moment.
        playerWeapons.selectedWeapon.SetAmmo(Random.Range(20, 40), false);
    }

    public void SetSmallWeapons()
    {
        GetWeapon(0);
    }

    public void SetBigWeapons()
    {
        GetWeapon(1);
    }

    /// <summary>
    /// Always writes slot 0 and then equips it. Power 0 picks Hand or Pistol at 50/50; power 1
    /// picks Pistol, ShootGun, Sniper or Automatic at 1/4 each. Any other power leaves the slot
    /// unchanged but still re-equips it.
    /// </summary>
    public void GetWeapon(int power = 0)
    {
        if (power == 0)
        {
            if (Random.Range(0, 2) == 0)
            {
                playerIvent.inventory[0] = PlayerIvent.ObjectType.Hand;
            }
            else
            {
                playerIvent.inventory[0] = PlayerIvent.ObjectType.Pistol;
            }
        }

        if (power == 1)
        {
            int roll = Random.Range(0, 4);

            if (roll == 0)
            {
                playerIvent.inventory[0] = PlayerIvent.ObjectType.Pistol;
            }

            if (roll == 1)
            {
                playerIvent.inventory[0] = PlayerIvent.ObjectType.ShootGun;
            }

            if (roll == 2)
            {
                playerIvent.inventory[0] = PlayerIvent.ObjectType.Sniper;
            }

            if (roll == 3)
            {
                playerIvent.inventory[0] = PlayerIvent.ObjectType.Automatic;
            }
        }

        playerWeapons.ChangeWeapon(playerIvent.inventory[0]);
    }
}
