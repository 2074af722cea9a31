/*
 * Keeps one player's health, kills, time alive and rank, and applies all damage to it. While the
 * game runs, Update adds to gameTime and deals zoneDamage each second that no ZoneObject trigger
 * holds the player. At zero health, Damage ranks the player, credits the attacker, drops the
 * inventory and removes the player from GameController's lists. It then turns the player into a
 * zombie, ends the game for the human, or destroys the bot.
 */
using UnityEngine;

public class PlayerParams : MonoBehaviour
{
    public int health = 100;
    public bool isDead;
    public bool inPseudoZone;
    public int kills;
    public float gameTime;
    public int gameRank;
    public Color color = Color.white;
    public GameObject leftHand;
    public GameObject rightHand;

    [SerializeField]
    private int zoneDamage = 5;

    private bool inZone;
    private float zoneTimer;

    private void Update()
    {
        if (GameController.instance.gameState != GameController.GameState.InGame || isDead)
        {
            return;
        }

        gameTime += Time.deltaTime;

        if (!inZone)
        {
            zoneTimer += Time.deltaTime;

            // The timer restarts at zero, so time past a second is dropped; 2.5 s outside the zone
            // at the default 5 costs 10 health.
            if (zoneTimer >= 1f)
            {
                zoneTimer = 0f;
                // A null attacker credits no kill and cannot raise a zombie.
                Damage(zoneDamage, null);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<PseudoZone>())
        {
            inPseudoZone = true;
        }

        if (other.GetComponent<ZoneObject>())
        {
            inZone = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<PseudoZone>())
        {
            inPseudoZone = false;
        }

        if (other.GetComponent<ZoneObject>())
        {
            inZone = false;
        }
    }

    public void Damage(int damage, PlayerParams attacker)
    {
        if (isDead)
        {
            return;
        }

        GameController game = GameController.instance;
        bool isHuman = gameObject == game.player;
        health -= damage;

        if (isHuman)
        {
            GameUI.instance.UpdateUI();
        }

        if (health > 0)
        {
            return;
        }

        // Overkill is clamped, so 20 damage on 5 health leaves 0, not -15.
        health = 0;
        isDead = true;
        // The last one alive keeps rank 0.
        gameRank = game.players.Count;

        if (attacker != null)
        {
            attacker.kills++;
        }

        GetComponent<PlayerIvent>().DropInventory();
        // The rank was set before this removal, so dying with 4 players left ranks 4; wasSurvivor
        // is false when the object was not in players.
        bool wasSurvivor = game.players.Remove(gameObject);
        game.zombies.Remove(gameObject);
        GameUI.instance.UpdateUI();

        // A survivor killed by a zombie rises as one.
        if (game.gameMode == GameController.GameMode.Zombie && wasSurvivor && attacker != null &&
            (game.zombies.Contains(attacker.gameObject) || attacker.gameObject == game.zombiePlayer))
        {
            // The human stays and the game switches to zombie mode; a bot is replaced by a zombie
            // that keeps its pose and skin id.
            if (isHuman)
            {
                game.SetZombieGame();
            }
            else
            {
                game.SpawnZombie(transform.position, transform.rotation, GetComponent<PlayerSkin>().id);
                Destroy(gameObject);
            }
        }
        else if (isHuman)
        {
            GameUI.instance.EndGame(this, false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
