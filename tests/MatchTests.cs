/*
 * Plays whole matches of the Game scene on the stub engine and checks map building, match phases,
 * zombie mode, the shrinking zone, human control and bot behaviour. Tests set private fields with
 * Scenes.Set, which takes name/value pairs and returns its target. They then advance time with
 * Engine.Run and Engine.Step and assert on GameController.instance and ZoneController.instance.
 * ZombieMatch loads the zombie scene and can skip the countdown by forcing InGame after one frame.
 * Spawn, Dummy and Params are shorthand for creating bots and reading their PlayerParams.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using State = GameController.GameState;

public class MatchTests
{
    // The first frame makes the water border, sand ring, buildings with one hint each, trees, rocks, crates, loot.
    [Fact]
    public void Island_FirstFrameMakesBorderRingBuildingsTreesRocksCratesAndLoot()
    {
        Scene.Load("Game");
        Engine.Run(0.04f);
        // Each sprite is grouped by its object name and mapped to its Chebyshev distance from
        // (0.5,0.5), so one square ring of tiles shares a single distance.
        var tiles = Object.FindObjectsOfType<SpriteRenderer>().ToLookup(s => s.gameObject.name,
            s => System.Math.Max(Mathf.Abs(s.transform.position.x - 0.5f), Mathf.Abs(s.transform.position.y - 0.5f)));
        // A ring with n tiles per side has 4(n − 1) tiles. Rings of side 96, 98 and 100 give 380 +
        // 388 + 396 = 1164.
        Assert.Equal(1164, tiles["Water(Clone)"].Count(r => r > 47));
        // The sand ring at 46.5 spans 94 tiles per side: 4 × 93 = 372.
        Assert.Equal(372, tiles["Sand(Clone)"].Count(r => r == 46.5f));
        var houses = Object.FindObjectsOfType<HouseObject>();
        Assert.NotEmpty(houses);
        foreach (var house in houses)
        {
            var hint = Assert.Single(house.GetComponentsInChildren<DisableRotation>());
            // Each hint's name carries its house's rounded z angle; for example, a house at 90°
            // has a child named Hint90.
            Assert.Equal("Hint" + Mathf.RoundToInt(house.transform.eulerAngles.z), hint.gameObject.name);
        }
        Assert.All(new[] { "Tree(Clone)", "Rock(Clone)", "Crate(Clone)" }, n => Assert.NotEmpty(tiles[n]));
        Assert.NotEmpty(Object.FindObjectsOfType<PickableObject>());

        // Made again, the old map is gone first; a smaller map keeps its water border.
        var gen = Scenes.Set(Object.FindObjectOfType<WorldGen>(), "regen", true);
        Engine.Step();
        Assert.NotEmpty(Object.FindObjectsOfType<HouseObject>());
        // Both fields are set in one call, and the next frame rebuilds the map at size 50.
        Scenes.Set(gen, "mapSize", 50, "regen", true);
        Engine.Step();
        // Rings of side 46, 48 and 50 give 180 + 188 + 196 = 564.
        Assert.Equal(564, Object.FindObjectsOfType<SpriteRenderer>().Count(s => s.gameObject.name == "Water(Clone)"));
    }

    // Bots spawn in the countdown, then InGame with the first zone; under two players left, H wins.
    [Fact]
    public void NormalMatch_CountdownWhileBotsSpawn_FirstZone_LastOneStandingWins()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        var h = Params(game.player);
        // The human's health is raised to 1000 so bots cannot end the match early by killing it.
        h.health = 1000;
        // At 5 s the match is still Starting with 45 to 55 players. By 10.3 s it is InGame with 95
        // to 99 players, and the first zone's scale is 0.45.
        Engine.Run(5);
        Assert.Equal(State.Starting, game.gameState);
        Assert.InRange(game.players.Count, 45, 55);
        Engine.Run(5.3f);
        Assert.Equal(State.InGame, game.gameState);
        Assert.InRange(game.players.Count, 95, 99);
        Assert.Equal(0.45f, ZoneController.instance.zoneDebug.transform.localScale.x, 3);

        // Only the human and one bot are left. One frame with two players keeps the match InGame;
        // killing the bot ends it and records the coins and Quest2.
        game.players.RemoveRange(2, game.players.Count - 2);
        Engine.Step();
        Assert.Equal(State.InGame, game.gameState);
        Params(game.players[1]).Damage(100, h);
        Engine.Step();
        Assert.Equal(State.GameEnd, game.gameState);
        Assert.Equal("107", Scene.Text("EndCoins"));
        Assert.Equal(1, PlayerPrefs.GetInt("Quest2"));
    }

    // 30 survivors and 70 zombies; survivors killed by zombies rise; the last phase's 60 s ends the match.
    [Fact]
    public void ZombieMatch_SurvivorsRiseAsZombies_LastPhaseEndsIt()
    {
        var game = ZombieMatch(false, false);
        // The Hands are zeroed on the prefabs, so every copy spawned from them deals no damage and
        // the counts move only with the Damage calls below.
        game.aiPlayer.GetComponentsInChildren<Hand>(true)[0].damage = 0;
        game.aiZombie.GetComponentsInChildren<Hand>(true)[0].damage = 0;
        Engine.Run(10.1f);
        Assert.Equal(30, game.players.Count);
        Assert.Equal(70, game.zombies.Count);

        var bot = game.players[1];
        var zombie = Params(game.zombies[0]);
        // Skin 2 lets the risen zombie be matched to this bot.
        bot.GetComponent<PlayerSkin>().SetSkin(2);
        Params(bot).Damage(100, zombie);
        Engine.Step();
        // The bot's death moves it across: players go from 30 to 29 and zombies from 70 to 71.
        Assert.False(bot);
        Assert.Equal(71, game.zombies.Count);
        Assert.Equal(2, game.zombies[70].GetComponent<PlayerSkin>().id);
        var human = game.player;
        Params(human).Damage(100, zombie);
        Assert.Equal(2, zombie.kills);
        // The human becomes the zombie player: isZombie is set, zombiePlayer is active and the
        // human object is inactive.
        Assert.True(game.isZombie && game.zombiePlayer.activeSelf && !human.activeSelf);
        Params(game.players[1]).Damage(100, Params(game.player));
        // Three survivors are gone: the bot, the human and this victim, so 30 − 3 = 27. Zombies
        // rise from 71 to 73 over the human's change and this kill.
        Assert.Equal(27, game.players.Count);
        Assert.Equal(73, game.zombies.Count);

        Engine.Run(3);
        // Forces the last phase with 0.1 s left before 60 s, so the 0.12 s run passes it.
        game.currentZone = 3;
        game.endGameTimer = 59.9f;
        Engine.Run(0.12f);
        Assert.Equal(State.GameEnd, game.gameState);
        Assert.Contains("Players Win!", Scene.Text("EndMessage"));
        Assert.Equal("<Size=50>27</Size> <Color=#4f4f4f>/30</Color>", Scene.Text("EndRank"));
    }

    // Zombie mode's other ends; only survivors killed by a zombie rise; a death counts once.
    [Fact]
    public void ZombieMatch_OtherEndsAndDeaths()
    {
        // The human starts as a zombie and the match is already InGame. After players[0] dies two
        // zombies exist, and the next frame ends the match in the zombies' favour.
        var game = ZombieMatch(true);
        Params(game.players[0]).Damage(100, Params(game.player));
        Assert.Equal(2, game.zombies.Count);
        Engine.Step();
        Assert.Contains("Zombie Win!", Scene.Text("EndMessage"));

        game = ZombieMatch(false);
        var human = Params(game.player);
        var friend = Params(game.players[1]);
        // The second Damage on the dead friend changes nothing: rank 2, one kill. The killer is a
        // survivor, so no zombie rises.
        friend.Damage(100, human);
        friend.Damage(100, human);
        Assert.Equal(2, friend.gameRank);
        Assert.Equal(1, human.kills);
        Assert.Empty(game.zombies);
        // The 60 s limit ends the match only in phase 3. In phase 2 a frame past it stays InGame.
        game.currentZone = 2;
        game.endGameTimer = 59.99f;
        Engine.Step();
        Assert.Equal(State.InGame, game.gameState);
        game.currentZone = 3;
        Engine.Step();
        Assert.Contains("Players Win!", Scene.Text("EndMessage"));
        Assert.Equal(1, PlayerPrefs.GetInt("Quest2"));

        game = ZombieMatch(false);
        // This zombie is spawned and listed by hand. When the zombie player kills it, it leaves
        // the zombies list. The human then dies with a null killer, which shows the loser message.
        var zombie = Spawn(game.aiZombie, Vector3.zero).GetComponent<PlayerParams>();
        game.zombies.Add(zombie.gameObject);
        zombie.Damage(100, Params(game.zombiePlayer));
        Assert.Empty(game.zombies);
        Params(game.player).Damage(100, null);
        Assert.Contains("kill you, loser!", Scene.Text("EndMessage"));
    }

    [Fact]
    public void ZombieHuman_Gets30SurvivorsAnd70Zombies()
    {
        // The zombie scene is loaded with the human starting as a zombie, and the counts are read
        // after 10.1 s.
        Scene.LoadZombieGame(true);
        var game = GameController.instance;
        Engine.Run(10.1f);
        Assert.True(game.isZombie);
        Assert.Equal(30, game.players.Count);
        Assert.Equal(70, game.zombies.Count);
    }

    [Fact]
    public void SpawnZombie_PlacesItInsideTheNextZone()
    {
        Scene.Load("Game");
        // Both private fields are set in one call: the next zone is centred at (40,40) with a
        // scale of 0.1.
        Scenes.Set(ZoneController.instance, "newZonePos", new Vector3(40, 40, 0), "newZoneSize", new Vector3(0.1f, 0.1f, 1));
        // Ten tries, because the placement varies from call to call. The extra 0.001 absorbs float
        // error at a distance of 5.
        for (var i = 0; i < 10; i++)
        {
            GameController.instance.SpawnZombie(Vector3.zero, Quaternion.identity, 1);
            var zombie = GameController.instance.zombies.Last();
            Assert.True(Vector3.Distance(zombie.transform.position, new Vector3(40, 40, 0)) <= 5.001f);
        }
    }

    // The zone waits its zoneTimes entry, shrinks and moves; bots outside the next zone head in; outside hurts.
    [Fact]
    public void Zone_WaitsShrinksAndMoves_BotsHeadIn_OutsideHurts()
    {
        var game = Scene.Match();
        var zone = ZoneController.instance;
        var next = zone.zoneDebug.transform.position;
        // Every Hand is zeroed, so only the zone can hurt the two bots.
        foreach (var hand in Object.FindObjectsOfType<Hand>())
        {
            hand.damage = 0;
        }
        // Both bots start at the next zone's centre. After one frame the outside bot is moved to
        // (200,0).
        var outside = Spawn(game.aiPlayer, next);
        var inside = Spawn(game.aiPlayer, next);
        Engine.Step();
        outside.transform.position = new Vector3(200, 0, 0);
        // After 2.5 s outside, that bot's health is 100 − 10 = 90, while the inside one keeps 100.
        // The outside bot runs toward the centre at speed 2.8.
        Engine.Run(2.5f);
        Assert.Equal(90, Params(outside.gameObject).health);
        Assert.Equal(100, Params(inside.gameObject).health);
        var expected = (Vector2)(next - outside.transform.position).normalized * 2.8f;
        Assert.Equal(expected, outside.GetComponent<Rigidbody2D>().velocity);

        // The move timer is set just short of 29.99 and sizeSpeed to 0.5.
        game.zoneMoveTimer = 29.99f;
        zone.sizeSpeed = 0.5f;
        // After 1.84 s the mask's scale is 0.45 and it sits about 3.64 units along the line from
        // the origin to next, within 0.1. After 18 s more it reaches next, and the following
        // zone's scale is 0.225, half of 0.45.
        Engine.Run(1.84f);
        Assert.Equal(0.45f, zone.zoneMask.transform.localScale.x, 3);
        Assert.True(Vector3.Distance(Vector3.MoveTowards(Vector3.zero, next, 3.64f), zone.zoneMask.transform.position) < 0.1f);
        Engine.Run(18);
        Assert.Equal(next, zone.zoneMask.transform.position);
        Assert.Equal(0.225f, zone.zoneDebug.transform.localScale.x, 3);

        // Past the last zone, 6 s of running leaves the scale unchanged.
        game.currentZone = 4;
        game.zoneMoveTimer = 10;
        Engine.Run(6);
        Assert.Equal(0.225f, zone.zoneDebug.transform.localScale.x, 3);
    }

    // W/A/S/D or the movement joystick move H only InGame; aiming turns the body; the camera follows.
    [Fact]
    public void Human_MovesAndAims_CameraFollows()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        var body = game.player.GetComponent<Rigidbody2D>();
        game.aimingJoy.delta = new Vector2(1, 0);
        Input.held.Add(KeyCode.D);
        // During the first second the velocity stays zero, yet aiming already turns the body to
        // face +x.
        Engine.Run(1);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Equal(new Vector3(1, 0, 0), game.player.transform.up);
        // At 10.3 s in total the player can move, and one second covers about 2 units.
        Engine.Run(9.3f);
        var x = game.player.transform.position.x;
        Engine.Run(1);
        Assert.InRange(game.player.transform.position.x - x, 1.95f, 2.01f);
        // W and D together give (1,1) normalized times 2, about (1.414, 1.414).
        Input.held.Add(KeyCode.W);
        Engine.Step();
        Input.held.Clear();
        Assert.Equal(new Vector2(1, 1).normalized * 2, body.velocity);
        game.isMobile = true;
        // On mobile, a joystick only half pushed down still gives full speed: (0,−2).
        game.movementJoy.delta = new Vector2(0, -0.5f);
        Engine.Step();
        Assert.Equal(new Vector2(0, -2), body.velocity);
        var p = game.player.transform.position;
        // The camera sits over the player at z = −10.
        Assert.Equal(new Vector3(p.x, p.y, -10), Camera.main.transform.position);
    }

    // Aiming plays Attack, the Hand hits what is in reach, a gun fires.
    [Fact]
    public void Human_AimingAttacks()
    {
        var game = Scene.Match();
        game.player.transform.position = new Vector3(200, 200, 0);
        // The dummy is 1.5 units ahead, far from everything else around (200,200).
        var bot = Dummy(game, new Vector3(201.5f, 200, 0));
        var hands = game.player.GetComponentsInChildren<Animator>();
        game.aimingJoy.delta = new Vector2(1, 0);
        // Aiming without used neither plays Attack nor deals damage.
        Engine.Run(0.5f);
        Assert.Equal(100, bot.health);
        Assert.DoesNotContain(hands, a => a.currentState == "Attack");
        // At 3 units Attack plays but misses. Back at 1.5 units it hits, so the reach lies between
        // 1.5 and 3.
        bot.transform.position = new Vector3(203, 200, 0);
        game.aimingJoy.used = true;
        Engine.Run(0.4f);
        Assert.Contains(hands, a => a.currentState == "Attack");
        Assert.Equal(100, bot.health);
        bot.transform.position = new Vector3(201.5f, 200, 0);
        Engine.Run(0.6f);
        Assert.True(bot.health < 100);

        var weapons = game.player.GetComponent<PlayerWeapons>();
        weapons.ChangeWeapon(PlayerIvent.ObjectType.Pistol);
        // Five rounds are set without clamping, and 0.6 s of aiming fires one.
        weapons.selectedWeapon.SetAmmo(5, false);
        Engine.Run(0.6f);
        Assert.Equal(4, weapons.selectedWeapon.ammo);
    }

    // Bots target the closest, chase and hit it, get weapons at 20 s and 40 s, ammo at 30 s; zombies blink.
    [Fact]
    public void Bots_TargetChaseFire_WeaponsAndAmmoOnTime_ZombiesBlink()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        Engine.Step();
        // After one frame the controller's coroutines are stopped.
        game.StopAllCoroutines();
        var bot = game.players[1].GetComponent<PlayerAI>();
        Engine.Run(10.2f);
        var h = Params(game.player);
        var c = ZoneController.instance.zoneDebug.transform.position;
        h.health = 10000;
        // The bot is 6 units from the human, and the dummy 12 units below the human, which puts it
        // √(36 + 144) ≈ 13.4 from the bot. The zombie is 15 below the human but 3 from the dummy,
        // so each one's nearest player is the one asserted.
        h.transform.position = c;
        bot.transform.position = c + new Vector3(6, 0, 0);
        var dummy = Dummy(game, c + new Vector3(0, -12, 0));
        var zombie = Spawn(game.aiZombie, c + new Vector3(0, -15, 0));
        Engine.Run(3.5f);
        // At 3.5 s the zombie is kinematic with speed 0. Two seconds later it moves at speed 2.
        Assert.True(zombie.GetComponent<Rigidbody2D>().isKinematic && zombie.speed == 0);
        Assert.Same(h.gameObject, bot.target);
        Assert.Same(dummy.gameObject, zombie.target);
        Engine.Run(2);
        Assert.False(zombie.GetComponent<Rigidbody2D>().isKinematic || zombie.speed != 2);
        Object.Destroy(zombie.gameObject);
        Object.Destroy(dummy.gameObject);
        Engine.Run(4.4f);
        // 4.4 s after the zombie and dummy are removed, the bot is within 2 units of the human and
        // has hurt it.
        Assert.True(Vector3.Distance(bot.transform.position, c) < 2 && h.health < 10000);

        var weapons = bot.GetComponent<PlayerWeapons>();
        // The selected weapon is at or before Pistol in ObjectType's order.
        Assert.True(weapons.selectedWeapon.objectType <= PlayerIvent.ObjectType.Pistol);
        Engine.Run(10);
        Assert.InRange(weapons.selectedWeapon.ammo, 19, 39);
        Engine.Run(9.5f);
        // After Hand is forced, the bot switches back to a non-Hand weapon within 0.5 s.
        weapons.ChangeWeapon(PlayerIvent.ObjectType.Hand);
        Engine.Run(0.5f);
        Assert.NotEqual(PlayerIvent.ObjectType.Hand, weapons.selectedWeapon.objectType);
    }

    // SuperMove bursts a bot for 2 s; RePosition moves only bots over 20 from H, and only while someone is left.
    [Fact]
    public void Bots_SuperMoveAndRePosition()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        Engine.Step();
        game.StopAllCoroutines();
        // With players[1] removed, the bot spawned next is the one under test.
        game.players.RemoveAt(1);
        var h = game.player.transform.position;
        var bot = Spawn(game.aiPlayer, new Vector3(5, 5, 0));
        Engine.Step();
        bot.SuperMove();
        Engine.Step();
        // The velocity points at the private movePos with speed 2.8. After 2 s superMove is
        // cleared.
        var to = (Vector2)(Scene.Get<Vector3>(bot, "movePos") - bot.transform.position).normalized * 2.8f;
        Assert.Equal(to, bot.GetComponent<Rigidbody2D>().velocity);
        Engine.Run(2);
        Assert.False(bot.superMove);

        // At 15 units from the human, RePosition leaves the bot in place. At 60 it moves the bot
        // to within 20. With the players list empty it leaves it in place again.
        bot.transform.position = h + new Vector3(15, 0, 0);
        bot.RePosition();
        Assert.Equal(h + new Vector3(15, 0, 0), bot.transform.position);
        bot.transform.position = h + new Vector3(60, 0, 0);
        bot.RePosition();
        Assert.InRange(Vector3.Distance(h, bot.transform.position), 0, 20);
        game.players.Clear();
        bot.transform.position = h + new Vector3(60, 0, 0);
        bot.RePosition();
        Assert.Equal(h + new Vector3(60, 0, 0), bot.transform.position);
    }

    [Fact]
    public void Bot_FacesWhereItHeads_OutsideTheZoneAndInASuperMove()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        // The zone centre is moved to (10,0) and the bot is placed at (20,0), outside it.
        // FixedUpdate is called directly, so no engine frame runs.
        ZoneController.instance.zoneDebug.transform.position = new Vector3(10, 0, 0);
        var ai = Object.Instantiate(game.aiPlayer, new Vector3(20, 0, 0), Quaternion.identity).GetComponent<PlayerAI>();
        ai.FixedUpdate();
        // Both sides are brought into [0,360), the range eulerAngles reports, and compared to two
        // decimals.
        Assert.Equal(Normalized(ai.CalcRotDir(new Vector3(-1, 0, 0))), ai.transform.eulerAngles.z, 2);

        ai.GetComponent<PlayerParams>().inPseudoZone = true;
        ai.superMove = true;
        // From (30,0) to movePos (20,−10) the offset is (−10,−10), so the bot faces (−1,−1).
        ai.transform.position = new Vector3(30, 0, 0);
        Scenes.Set(ai, "movePos", new Vector3(20, -10, 0));
        ai.FixedUpdate();
        Assert.Equal(Normalized(ai.CalcRotDir(new Vector3(-1, -1, 0))), ai.transform.eulerAngles.z, 2);
    }

    private static PlayerAI Spawn(GameObject prefab, Vector3 at)
    {
        return Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<PlayerAI>();
    }

    private static PlayerParams Dummy(GameController game, Vector3 at)
    {
        var bot = Spawn(game.aiPlayer, at);
        bot.speed = 0;
        // A speed of 0 and a zoneDamage of 0 make a target that stays put and is never hurt by the
        // zone.
        return Scenes.Set(Params(bot.gameObject), "zoneDamage", 0);
    }

    private static PlayerParams Params(GameObject go)
    {
        return go.GetComponent<PlayerParams>();
    }

    private static float Normalized(float angle)
    {
        // Maps any angle into [0,360); for example, −90 gives (−90 + 360) % 360 = 270, and 450
        // gives 90.
        return (angle % 360 + 360) % 360;
    }

    private static GameController ZombieMatch(bool zombieHuman, bool started = true)
    {
        Scene.LoadZombieGame(zombieHuman);
        var game = GameController.instance;
        // When started, the countdown is skipped: one frame, then the coroutines are stopped and
        // InGame is forced.
        if (started)
        {
            Engine.Step();
            game.StopAllCoroutines();
            game.gameState = State.InGame;
        }
        return game;
    }
}
