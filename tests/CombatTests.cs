/*
 * Drives the Game scene through the stub engine and checks combat by what the objects and scene
 * texts show after set amounts of time. Most tests first call Arena, which runs past the Starting
 * phase, clears the ground around the origin and parks every bot, so that only objects a test
 * spawns can interact with the player. Spawn copies WorldGen's own prefabs, Give forces a weapon
 * with an exact ammo count, and Aim drives the aiming joystick along +x. Engine.Run and
 * Engine.Step then advance time, and the assertions read components found in the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Type = PlayerIvent.ObjectType;

/// <summary>
/// Weapons, damage, pickups, the medkit, world objects and effects, the HUD.
/// </summary>
public class CombatTests
{
    [Fact]
    public void Weapons_ShootGunFiresFivePelletsPerSecond_NotIntoAWall_ThenGoesBackToHands()
    {
        var game = Arena();
        // Two rounds, so the checks below can watch the count fall to one and then to zero.
        var gun = Give(game.player, Type.ShootGun, 2);
        Aim(game, true);
        // After 1.1 s of aiming along +x, five Bullet objects exist and the only AudioSource is
        // playing. 0.8 s later one round is left.
        Engine.Run(1.1f);
        Assert.Equal(5, Object.FindObjectsOfType<Bullet>().Length);
        Assert.True(Object.FindObjectsOfType<AudioSource>().Single().isPlaying);
        Engine.Run(0.8f);
        Assert.Equal(1, gun.ammo);

        // A wall 0.7 units ahead of the player. While it stands there the gun's y scale becomes
        // 0.64 and no round is spent for 1.2 s.
        var wall = new GameObject("Wall") { layer = 11 };
        wall.AddComponent<BoxCollider2D>();
        wall.transform.position = new Vector3(0.7f, 0, 0);
        Engine.Run(1.2f);
        Assert.Equal(0.64f, gun.transform.localScale.y, 3);
        Assert.Equal(1, gun.ammo);

        // Once the wall is gone the last round fires within 0.1 s. At zero ammo the player holds
        // Hand, both as the selected weapon and in inventory slot 0.
        Object.Destroy(wall);
        Engine.Run(0.1f);
        Assert.Equal(0, gun.ammo);
        Assert.Equal(Type.Hand, game.player.GetComponent<PlayerWeapons>().selectedWeapon.objectType);
        Assert.Equal(Type.Hand, game.player.GetComponent<PlayerIvent>().inventory[0]);
    }

    [Fact]
    public void Damage_PelletsKillABotAndBreakARock_ABotsHandKillsTheHuman()
    {
        var game = Arena();
        var human = game.player.GetComponent<PlayerParams>();
        var bot = game.players[1].GetComponent<PlayerParams>();
        var count = game.players.Count;
        // The bot is 3 units ahead with 20 health, a pistol and a Sniper in slot 1. The rock is 6
        // units ahead, behind the bot on the line of fire.
        bot.transform.position = new Vector3(3, 0, 0);
        bot.health = 20;
        Give(bot.gameObject, Type.Pistol, 5);
        bot.GetComponent<PlayerIvent>().inventory[1] = Type.Sniper;
        var rock = Spawn("rock1", 6, 0).GetComponent<WorldObject>();
        Give(game.player, Type.Pistol, 5);
        Aim(game, true);
        Engine.Run(1.4f);
        // A destroyed Unity object tests false. The bot's rank equals the player count before its
        // death, and both of its inventory weapons lie on the ground as WeaponObjects.
        Assert.True(bot.isDead);
        Assert.False(bot);
        Assert.Equal(count, bot.gameRank);
        Assert.Equal(1, human.kills);
        Assert.DoesNotContain(bot.gameObject, game.players);
        Assert.Equal(new[] { Type.Pistol, Type.Sniper }, Object.FindObjectsOfType<WeaponObject>().Select(w => w.objectType).OrderBy(t => t));
        // The rock behind the bot is hit as well and ends at 80 health or less.
        Assert.InRange(rock.Health, 0, 80);

        // The dead bot has left the list, so players[1] is now another parked bot. At the origin
        // its Hand reaches the human, and one Shoot call takes the human's 10 health.
        var killer = game.players[1];
        killer.transform.position = Vector3.zero;
        human.health = 10;
        killer.GetComponentInChildren<Hand>().Shoot();
        Assert.True(human.isDead);
        Assert.DoesNotContain(game.player, game.players);
        Assert.Equal("1", Scene.Text("EndKills"));
        Assert.Equal(1, killer.GetComponent<PlayerParams>().kills);
    }

    [Fact]
    public void Pickups_AGunIsOfferedAndTakenWithTheButton_KitsOnTouch()
    {
        var game = Arena();
        var button = Scene.Get<GameObject>(GameUI.instance, "pickupButton");
        var weapons = game.player.GetComponent<PlayerWeapons>();
        var ivent = game.player.GetComponent<PlayerIvent>();
        // Loot entry 2 is spawned right under the player, and within 0.1 s the pickup button
        // shows.
        Spawn("loot", 0, 0, 2);
        Engine.Run(0.1f);
        Assert.True(button.activeSelf);
        GameUI.instance.Pickup();
        // The button hides only after a frame has passed since Pickup. The pistol taken arrives
        // with 20 rounds.
        Engine.Step();
        Assert.False(button.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<WeaponObject>());
        Assert.Equal(Type.Pistol, weapons.selectedWeapon.objectType);
        Assert.Equal(20, weapons.selectedWeapon.ammo);

        ivent.healthKit = 0;
        // These two items are taken on touch, with no button. The health kits go from 0 to 1, the
        // ammo from 20 to 30, and both objects are removed.
        Spawn("loot", 0, 0, 0);
        Spawn("loot", 0, 0, 1);
        Engine.Run(0.6f);
        Assert.Equal(1, ivent.healthKit);
        Assert.Equal(30, weapons.selectedWeapon.ammo);
        Assert.Empty(Object.FindObjectsOfType<HealthKit>());
        Assert.Empty(Object.FindObjectsOfType<AmmoKit>());
    }

    [Fact]
    public void Pickup_SameTypeAddsAmmo_OtherTypeDropsTheHeldGun()
    {
        Scene.Load("Game");
        var player = GameController.instance.player;
        var pistol = Give(player, Type.Pistol, 5);
        var ivent = player.GetComponent<PlayerIvent>();
        // The pickup is a copy of the held pistol's own dropped prefab. Because it is the same
        // type, its rounds add to the held gun: 5 + 20 = 25.
        ivent.PickupObject(Object.Instantiate(pistol.dropedWeapon, Vector3.zero, Quaternion.identity).GetComponent<WeaponObject>());
        Assert.Equal(25, pistol.ammo);
        Assert.Single(Object.FindObjectsOfType<WeaponObject>());

        // The true argument also finds inactive children. The Automatic's component is a ShootGun.
        var automatic = player.GetComponentsInChildren<ShootGun>(true).First(g => g.objectType == Type.Automatic);
        // A different type replaces slot 0 and becomes the selected weapon with the prefab's 20
        // rounds. The pistol that was held is dropped, still carrying its 25.
        ivent.PickupObject(Object.Instantiate(automatic.dropedWeapon, Vector3.zero, Quaternion.identity).GetComponent<WeaponObject>());
        Assert.Equal(automatic, player.GetComponent<PlayerWeapons>().selectedWeapon);
        Assert.Equal(Type.Automatic, ivent.inventory[0]);
        Assert.Equal(20, automatic.ammo);
        Assert.Equal(Type.Pistol, Object.FindObjectsOfType<WeaponObject>().Single(w => w.ammo == 25).objectType);
    }

    [Fact]
    public void Weapon_SetAmmo_AddClampsToMaxAmmo_SetDoesNot()
    {
        Scene.Load("Game");
        var pistol = Give(GameController.instance.player, Type.Pistol, 25);
        // When adding, 25 + 10 = 35 is clamped to 30, and 30 − 40 is clamped to 0. With false, 45
        // is stored as given, above that cap.
        pistol.SetAmmo(10, true);
        Assert.Equal(30, pistol.ammo);
        pistol.SetAmmo(-40, true);
        Assert.Equal(0, pistol.ammo);
        pistol.SetAmmo(45, false);
        Assert.Equal(45, pistol.ammo);
    }

    [Fact]
    public void Medkit_SlowsForFiveSeconds_ThenHealsFiftyCappedAtHundred()
    {
        var game = Arena();
        var human = game.player.GetComponent<PlayerParams>();
        var ivent = game.player.GetComponent<PlayerIvent>();
        var movement = game.player.GetComponent<PlayerMovement>();
        ivent.healthKit = 2;
        human.health = 40;
        // Using a kit drops the speed from 2 to 1 and shows the "MedKit 5" label.
        game.UseMedkit();
        Assert.Equal(1, movement.speed);
        Assert.Equal("MedKit 5", Scene.Text("Using"));
        // At 4.9 s nothing is healed yet. By 5.1 s health is 40 + 50 = 90, one kit is spent, speed
        // is back to 2 and the label is cleared.
        Engine.Run(4.9f);
        Assert.Equal(40, human.health);
        Engine.Run(0.2f);
        Assert.Equal(90, human.health);
        Assert.Equal(1, ivent.healthKit);
        Assert.Equal(2, movement.speed);
        Assert.Equal("", Scene.Text("Using"));

        // On the second use, 90 + 50 = 140 is capped at 100.
        game.UseMedkit();
        Engine.Run(5.1f);
        Assert.Equal(100, human.health);
        Assert.Equal(0, ivent.healthKit);
    }

    [Fact]
    public void Medkit_RefusedWithNoKitOrAtFullHealth()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        var human = game.player.GetComponent<PlayerParams>();
        var ivent = game.player.GetComponent<PlayerIvent>();
        // The first call relies on the kit count the scene starts with; the second has a kit but
        // full health. Neither call shows the label or slows the player.
        human.health = 70;
        game.UseMedkit();
        Assert.Equal("", Scene.Text("Using"));
        ivent.healthKit = 1;
        human.health = 100;
        game.UseMedkit();
        Assert.Equal("", Scene.Text("Using"));
        Assert.Equal(2, game.player.GetComponent<PlayerMovement>().speed);
    }

    [Fact]
    public void WorldObjects_RandomRockShrinksUnderPunchesAndBreaks_HintsStayUpright()
    {
        var game = Arena();
        // The seed fixes the random scale and turn the rock gets on its first frame, so the range
        // checks below repeat from run to run.
        Random.seed = 7;
        // 1.5 units ahead along +x is within the Hand's reach.
        var rock = Spawn("rock1", 1.5f, 0).GetComponent<WorldObject>();
        Engine.Step();
        Assert.NotEqual(1, rock.transform.localScale.x);
        Assert.NotEqual(0, rock.transform.eulerAngles.z);
        Aim(game, true);
        // 1.2 s of punching then 1 s of rest leaves 60 to 80 health. The x scale then equals
        // Health / 100; for example, 70 health gives a scale of 0.7.
        Engine.Run(1.2f);
        Aim(game, false);
        Engine.Run(1f);
        Assert.InRange(rock.Health, 60, 80);
        Assert.Equal(rock.Health / 100, rock.transform.localScale.x, 3);
        Aim(game, true);
        var health = rock.Health;
        // Each pass records the health before the frame, so when the rock is destroyed, health
        // holds its last value before the break. The 200-pass limit ends the loop if the rock
        // never breaks.
        for (var i = 0; rock && i < 200; i++)
        {
            health = rock.Health;
            Engine.Step();
        }
        Assert.False(rock);
        Assert.Equal(50, health);
        // Breaking leaves AutoDestroy particles, and 1.1 s later they are gone.
        Assert.NotEmpty(Object.FindObjectsOfType<AutoDestroy>());
        Engine.Run(1.1f);
        Assert.Empty(Object.FindObjectsOfType<AutoDestroy>());

        // The house comes from the first buldings entry and is turned 90°. After one frame its
        // DisableRotation child is back at 0°.
        var house = Spawn("buldings", 20, 20, 0);
        house.transform.eulerAngles = new Vector3(0, 0, 90);
        Engine.Step();
        Assert.Equal(0, house.GetComponentInChildren<DisableRotation>().transform.eulerAngles.z);
    }

    [Fact]
    public void Crate_BreaksOnce_DroppingLootAndParticlesOnce()
    {
        Scene.Load("Game");
        var worldGen = Object.FindObjectOfType<WorldGen>();
        // The crate copy is placed at (30,30), away from the player, so only the direct Damage
        // call below hits it.
        var crate = Object.Instantiate(Scene.Get<GameObject>(worldGen, "rock2"), new Vector3(30, 30, 0), Quaternion.identity);
        var healthKit = Scene.Get<Loot[]>(worldGen, "loot")[0].lootObject;
        // The crate's loot list is replaced by the health kit alone. The counts that follow are
        // taken first, so objects already in the scene do not skew the checks.
        Scenes.Set(crate.GetComponent<LootObject>(), "loot", new[] { new Loot { lootObject = healthKit, chance = 202 } });
        int kits = Object.FindObjectsOfType<HealthKit>().Length, particles = Object.FindObjectsOfType<AutoDestroy>().Length;

        crate.GetComponent<LootObject>().Damage(60);

        Assert.Equal(kits + 1, Object.FindObjectsOfType<HealthKit>().Length);
        // One puff for the damage and one for the break.
        Assert.Equal(particles + 2, Object.FindObjectsOfType<AutoDestroy>().Length);
        Assert.False(crate);
    }

    [Fact]
    public void WorldEffects_RoofAndTreeFadeWhileTheHumanIsIn_TreePuffsOnEnteringAndLeaving()
    {
        var game = Arena();
        var human = game.player.transform;
        // The roof's SpriteRenderer is read from the house's private roof field.
        var roof = Scene.Get<SpriteRenderer>(Spawn("buldings", 20, 20, 0).GetComponent<HouseObject>(), "roof");
        var tree = Spawn("wood", -20, 20).GetComponent<SpriteRenderer>();
        // With the human inside the house at (20,20), the roof alpha is 0; away from it, the alpha
        // is back at 1. At the tree the tree fades to 0.4 and one puff appears; leaving restores
        // it to 1 and adds a second puff.
        human.position = new Vector3(20, 20, 0);
        Engine.Run(0.3f);
        Assert.Equal(0, roof.color.a);
        human.position = new Vector3(-20, 20, 0);
        Engine.Run(0.3f);
        Assert.Equal(1, roof.color.a);
        Assert.Equal(0.4f, tree.color.a);
        Assert.Single(Object.FindObjectsOfType<AutoDestroy>());
        human.position = Vector3.zero;
        Engine.Run(0.3f);
        Assert.Equal(1, tree.color.a);
        Assert.Equal(2, Object.FindObjectsOfType<AutoDestroy>().Length);
    }

    [Fact]
    public void Hud_ShowsCountsTimerNotificationAndFps()
    {
        var game = Arena();
        var human = game.player.GetComponent<PlayerParams>();
        human.health = 70;
        human.kills = 3;
        game.player.GetComponent<PlayerIvent>().healthKit = 2;
        Give(game.player, Type.Sniper, 7);
        // UpdateUI copies the values set above into the HUD texts, which are checked in the order
        // players, health, kills, medkits, ammo.
        GameUI.instance.UpdateUI();
        Assert.Equal(new[] { game.players.Count + "", "70", "3", "2", "7" },
            new[] { "PlayersText", "HealthText", "KillsText", "MedkitsText", "AmmoText" }.Select(Scene.Text));
        // The timer and the notification depend on how much game time Arena's 10.1 s and 1 s runs
        // leave behind, so changing those runs changes both strings.
        Assert.Equal("0:28", Scene.Text("GameTime"));
        Assert.Equal("Zone come after 30 seconds", Scene.Text("Notification"));
        // The FPS label expects 20 ms frames, that is, 50 per second.
        Assert.Contains("20.0 ms (50 fps)", GUI.labels);
    }

    private static GameController Arena()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        // The player waits at (0,200) for 10.1 s, past the Starting phase.
        game.player.transform.position = new Vector3(0, 200, 0);
        Engine.Run(10.1f);
        // Every object with a collider is destroyed except players and objects on layer 2.
        foreach (var thing in Object.FindObjectsOfType<Collider2D>())
        {
            if (!thing.GetComponent<PlayerParams>() && thing.gameObject.layer != 2)
            {
                Object.Destroy(thing.gameObject);
            }
        }
        // Bots stay in the players list but are disabled, stopped and stacked at (-40,0). A test
        // can then pull one in as players[1].
        foreach (var ai in Object.FindObjectsOfType<PlayerAI>())
        {
            ai.enabled = false;
            ai.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            ai.transform.position = new Vector3(-40, 0, 0);
        }
        // The player is brought back to the origin and given 1 s before the test starts.
        game.player.transform.position = Vector3.zero;
        Engine.Run(1f);
        return game;
    }

    private static GameObject Spawn(string prefab, float x, float y, int index = -1)
    {
        var gen = Object.FindObjectOfType<WorldGen>();
        // With a negative index, the WorldGen field named prefab is a single GameObject. For
        // "loot", the index picks a Loot entry's lootObject. For any other name it picks an entry
        // of a GameObject[] field. For example, Spawn("loot", 0, 0, 2) copies loot[2].lootObject
        // at the origin.
        var original = index < 0 ? Scene.Get<GameObject>(gen, prefab)
            : prefab == "loot" ? Scene.Get<Loot[]>(gen, prefab)[index].lootObject : Scene.Get<GameObject[]>(gen, prefab)[index];
        return Object.Instantiate(original, new Vector3(x, y, 0), Quaternion.identity);
    }

    private static Weapon Give(GameObject owner, Type type, int ammo)
    {
        var weapons = owner.GetComponent<PlayerWeapons>();
        // Slot 0 is written before ChangeWeapon. The ammo is assigned directly, so it is not
        // clamped the way SetAmmo(…, true) is.
        owner.GetComponent<PlayerIvent>().inventory[0] = type;
        weapons.ChangeWeapon(type);
        weapons.selectedWeapon.ammo = ammo;
        return weapons.selectedWeapon;
    }

    private static void Aim(GameController game, bool used)
    {
        // A delta of (1,0) aims along +x. Setting used to true attacks, while false only aims,
        // turning the body without attacking.
        game.aimingJoy.delta = new Vector2(1, 0);
        game.aimingJoy.used = used;
    }
}
