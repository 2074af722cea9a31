using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The five slips mended under one issue, each through the path a match or the menu takes.
/// </summary>
public class MendTests
{
    [Fact]
    public void ZombieHuman_Gets30SurvivorsAnd70Zombies()
    {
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
        Scenes.Set(ZoneController.instance, "newZonePos", new Vector3(40, 40, 0), "newZoneSize", new Vector3(0.1f, 0.1f, 1));
        for (var i = 0; i < 10; i++)
        {
            GameController.instance.SpawnZombie(Vector3.zero, Quaternion.identity, 1);
            var zombie = GameController.instance.zombies.Last();
            Assert.True(Vector3.Distance(zombie.transform.position, new Vector3(40, 40, 0)) <= 5.001f);
        }
    }

    [Fact]
    public void Bot_FacesWhereItHeads_OutsideTheZoneAndInASuperMove()
    {
        Scene.Load("Game");
        var game = GameController.instance;
        ZoneController.instance.zoneDebug.transform.position = new Vector3(10, 0, 0);
        var ai = Object.Instantiate(game.aiPlayer, new Vector3(20, 0, 0), Quaternion.identity).GetComponent<PlayerAI>();
        ai.FixedUpdate();
        Assert.Equal(Normalized(ai.CalcRotDir(new Vector3(-1, 0, 0))), ai.transform.eulerAngles.z, 2);

        ai.GetComponent<PlayerParams>().inPseudoZone = true;
        ai.superMove = true;
        ai.transform.position = new Vector3(30, 0, 0);
        Scenes.Set(ai, "movePos", new Vector3(20, -10, 0));
        ai.FixedUpdate();
        Assert.Equal(Normalized(ai.CalcRotDir(new Vector3(-1, -1, 0))), ai.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void Crate_BreaksOnce_DroppingLootAndParticlesOnce()
    {
        Scene.Load("Game");
        var worldGen = Object.FindObjectOfType<WorldGen>();
        var crate = Object.Instantiate(Scene.Get<GameObject>(worldGen, "rock2"), new Vector3(30, 30, 0), Quaternion.identity);
        var healthKit = Scene.Get<Loot[]>(worldGen, "loot")[0].lootObject;
        Scenes.Set(crate.GetComponent<LootObject>(), "loot", new[] { new Loot { lootObject = healthKit, chance = 202 } });
        int kits = Object.FindObjectsOfType<HealthKit>().Length, particles = Object.FindObjectsOfType<AutoDestroy>().Length;

        crate.GetComponent<LootObject>().Damage(60);

        Assert.Equal(kits + 1, Object.FindObjectsOfType<HealthKit>().Length);
        // One puff for the damage and one for the break.
        Assert.Equal(particles + 2, Object.FindObjectsOfType<AutoDestroy>().Length);
        Assert.False(crate);
    }

    [Fact]
    public void Quests_ResetOnceADayHasPassed()
    {
        Scene.Load("MainMenu");
        PlayerPrefs.SetString("LastQuestsDate", DateTime.Now.AddHours(-25).ToString());
        PlayerPrefs.SetInt("Quest2", 1);
        PlayerPrefs.SetInt("Quest2_collect", 1);
        Engine.Step();
        Assert.Equal(0, PlayerPrefs.GetInt("Quest2"));
        Assert.Equal(0, PlayerPrefs.GetInt("Quest2_collect"));
        Assert.True((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("LastQuestsDate"))).TotalMinutes < 1);
    }

    private static float Normalized(float angle)
    {
        return (angle % 360 + 360) % 360;
    }
}
