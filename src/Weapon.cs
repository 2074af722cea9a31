/*
 * Base weapon held by a player. It finds its PlayerParams on the root object and tints the hand
 * sprites in the player's colour. It runs the fire-rate timer that sets allowShoot, and it clamps
 * added ammo. Subclasses override Shoot, and the empty base is why plain Shoot does nothing.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public PlayerParams playerParams;

    public PlayerIvent.ObjectType objectType;

    internal bool allowShoot = false;
    internal bool inWall;

    public float accuracy;

    internal float shootTimer;

    public int ammo;
    public int maxAmmo;

    public Sprite weaponPreview;

    public GameObject bullet;
    public GameObject dropedWeapon;
    public int damage = 20;
    public float shootSpeed = 1;
    public float bulletSpeed = 1;
    public float liveTime = 1;
    public float cameraSize = 1; 
    public Transform shootPos;

    [SerializeField]
    public AudioClip shootSound;
    [SerializeField] 
    public AnimationCurve soundCurve;


    [SerializeField]
    private SpriteRenderer leftHandRenderer;

    [SerializeField]
    private SpriteRenderer rightHandRenderer;

    private void Awake()
    {
        // transform.root is the top of the hierarchy, so this only finds PlayerParams when the
        // weapon sits under a player.
        playerParams = transform.root.GetComponent<PlayerParams>();
    }

    void Start()
    {
        if(playerParams != null)
        {
            if(leftHandRenderer != null)
            {
                leftHandRenderer.color = playerParams.color;
            }

            if(rightHandRenderer != null)
            {
                rightHandRenderer.color = playerParams.color;
            }
        }
    }

    public void Update()
    {
        // The timer counts seconds and lets one shot through each time it reaches shootSpeed. With
        // shootSpeed 0.5 at 60 fps, that is about every 31 frames, and the flag stays true until a
        // shot uses it.
        if(shootTimer >= shootSpeed)
        {
            allowShoot = true;
            shootTimer = 0;
        }
        else
        {
            shootTimer += Time.deltaTime;
        }
    }

    public virtual void Shoot()
    {
    }

    public virtual void DropWeapon()
    {
        // The player is found through playerParams, so a weapon without an owner cannot be dropped
        // this way.
        playerParams.GetComponent<PlayerIvent>().DestroyCurrentObject();
    }

    public void SetAmmo(int ammo, bool isAdd)
    {
        if (isAdd)
        {
            this.ammo += ammo;
            // Only additions are clamped: 30 + 50 with maxAmmo 60 gives 60. A direct set keeps any
            // value, even one above maxAmmo.
            this.ammo  = Mathf.Clamp(this.ammo, 0, maxAmmo);
        }
        else
        {
            this.ammo = ammo;
        }
    }
}
