using UnityEngine;

public class Hand : Weapon
{
    [SerializeField]
    private float reach = 1f;

    /// <summary>
    /// Hits the closest other living character in reach of shootPos, or else the closest world
    /// object; Weapon.Update re-arms it after shootSpeed. Nobody is hurt before the match starts.
    /// </summary>
    public override void Shoot()
    {
        if (!allowShoot || GameController.instance.gameState != GameController.GameState.InGame)
        {
            return;
        }

        allowShoot = false;
        PlayerParams target = null;
        WorldObject worldObject = null;
        float targetDist = float.PositiveInfinity;
        float objectDist = float.PositiveInfinity;

        foreach (Collider2D col in Physics2D.OverlapCircleAll(shootPos.position, reach))
        {
            float dist = (col.transform.position - shootPos.position).sqrMagnitude;
            PlayerParams player = col.GetComponent<PlayerParams>();
            WorldObject obj = col.GetComponent<WorldObject>();

            if (player != null && player != playerParams && !player.isDead && dist < targetDist)
            {
                targetDist = dist;
                target = player;
            }

            if (obj != null && dist < objectDist)
            {
                objectDist = dist;
                worldObject = obj;
            }
        }

        if (target != null)
        {
            target.Damage(damage, playerParams);
        }
        else if (worldObject != null)
        {
            worldObject.Damage(damage);
        }
    }
}
