/*
 * Drives the menu, end-of-match, case, roulette, quest, skin, screenshot, leaderboard and ad
 * scripts through whole scenes, and checks what they show on screen, store in PlayerPrefs and
 * print. Each test starts with Scene.Load, which clears PlayerPrefs, or with End, which calls it.
 * Later scene changes go through SceneManager.LoadScene directly, so values saved so far carry
 * over. Private fields are read through Scene.Get, which uses reflection. Ad and leaderboard calls
 * are checked by capturing console output with Scene.Output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using DateTime = System.DateTime;

public class MenuTests
{
    static int Pref(string key) => PlayerPrefs.GetInt(key);

    static string Label(object o, string field) => Scene.Get<Text>(o, field).text;

    static bool Active(object o, string field) => Scene.Get<GameObject>(o, field).activeSelf;

    /// <summary>
    /// Reads two bytes as one big-endian 16-bit number. For example, bytes 0x05 and 0x00 give 1280.
    /// </summary>
    static int Int(byte[] b, int at) => b[at] << 8 | b[at + 1];

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// The argument is 1-based, so Quest(3) reads questsItems[2] and returns that item's private
    /// collectButton.
    /// </summary>
    static Button Quest(int i) => Scene.Get<Button>(Scene.Get<List<QuestItem>>(Find<QuestController>(), "questsItems")[i - 1], "collectButton");

    // A fresh end screen for H; survivors >= 0: H a zombie.
    static GameEndUI End(string scene, int rank, int kills, bool winner, int survivors = -1, params string[] flags)
    {
        // Loading clears PlayerPrefs, so the flags have to be set after this call or they would be
        // wiped.
        Scene.Load(scene);
        flags.ToList().ForEach(f => PlayerPrefs.SetInt(f, 1));
        var game = GameController.instance;
        var p = Scenes.Set(game.player.GetComponent<PlayerParams>(), "gameRank", rank, "kills", kills);
        if (survivors >= 0)
        {
            game.isZombie = true;
            // Adds the same player object survivors times, so game.players grows by exactly that
            // many entries. With the default of -1, this step and the zombie flag are skipped.
            game.players.AddRange(Enumerable.Repeat(game.player, survivors));
        }
        var ui = Find<GameEndUI>();
        ui.Show(p, winner);
        return ui;
    }

    /// <summary>H dies third, 4 kills, 125 s: 2:05, 4, 62 coins; the ad doubles; Restart, Back.</summary>
    [Fact]
    public void EndScreen_ShowsHumansDeathAndDoublesCoinsAfterAd()
    {
        var game = Scene.Match();
        var p = Scenes.Set(game.player.GetComponent<PlayerParams>(), "kills", 4, "gameTime", 125f);
        // Keeps only the first three players so that H dies third. RemoveRange throws if fewer
        // than three are present.
        game.players.RemoveRange(3, game.players.Count - 3);
        // Damage of 1000 kills H, which opens the end screen that the next line finds.
        p.Damage(1000, null);
        var ui = Find<GameEndUI>();
        // 125 s is shown as 2:05 (2 × 60 + 5). The Coins pref already equals the label, so the
        // coins are stored when the screen opens.
        Assert.Equal(new[] { "2:05", "4", "62", "62" }, new[] { Label(ui, "gameTime"), Label(ui, "kills"), Label(ui, "coins"), Pref("Coins") + "" });
        ui.MultCoinsRequest();
        // The ad doubles the payout in both the label and the store: 62 becomes 124.
        Assert.Equal(new[] { "124", "124" }, new[] { Label(ui, "coins"), Pref("Coins") + "" });
        Assert.False(Active(ui, "xxButton"));
        ui.Restart();
        Assert.Equal(GameController.GameMode.Zombie, GameController.instance.gameMode);
        // Restart reloaded the scene, so the end screen has to be found again before Back.
        Find<GameEndUI>().Back();
        Assert.NotNull(Find<ShopController>());
    }

    /// <summary>Coins: 2 plus the rank band, or as a zombie the survivors band.</summary>
    [Fact]
    public void EndScreen_CoinBandsByRankAndBySurvivors()
    {
        // The values are (rank or survivors, coins) pairs. Rank 30 pays 7, which is 2 plus a band
        // of 5. Rank 1 pays only 2, while rank 0 pays 102. Each value is used once as a human's
        // rank and once as a zombie's survivor count.
        var bands = new[] { 31, 2, 30, 7, 21, 7, 20, 12, 11, 12, 10, 22, 6, 22, 5, 27, 4, 32, 3, 42, 2, 52, 1, 2, 0, 102 };
        for (var i = 0; i < bands.Length; i += 2)
        {
            Assert.Equal(bands[i + 1] + "", Label(End("Game", bands[i], 0, false), "coins"));
            Assert.Equal(bands[i + 1] + "", Label(End("ZombieGame", 0, 0, true, bands[i]), "coins"));
        }
    }

    /// <summary>Zombie texts; elite bonus only on a win; VIP stores double; Show pays once; no ads.</summary>
    [Fact]
    public void EndScreen_EliteVipQuestFlagsAndOneTimeShow()
    {
        // This is a zombie loss with IsElite set, so the elite bonus must not apply. Coins come
        // out as 42, the same as the plain band for 3 survivors.
        var ui = End("ZombieGame", 0, 4, false, 3, "IsElite");
        Assert.Equal(new[] { "<Color=#FFE300FF>Players Win!</Color>", "<Size=50>3</Size> <Color=#4f4f4f>/30</Color>", "42" },
            new[] { Label(ui, "elemenatedText"), Label(ui, "playerRank"), Label(ui, "coins") });
        Assert.False(Active(ui, "xxButton") || Active(ui, "diamond"));
        // A loss flags no quests and gives no diamonds. The sum catches any one of the three being
        // set.
        Assert.Equal(0, Pref("Diamonds") + Pref("Quest2") + Pref("Quest3"));
        // End reloads the scene and so clears the earlier prefs; both flags are set again here.
        ui = End("ZombieGame", 0, 3, true, 3, "IsElite", "VipAccount");
        Assert.Equal(new[] { "<Color=#FFE300FF>Zombie Win!</Color>", "57" }, new[] { Label(ui, "elemenatedText"), Label(ui, "coins") });
        Assert.True(Active(ui, "xxButton") && Active(ui, "diamond"));
        ui.Show(GameController.instance.player.GetComponent<PlayerParams>(), true);
        // Coins are 114, double the 57 shown, because of VipAccount. Calling Show a second time
        // leaves coins, diamonds and quest flags as they were.
        Assert.Equal(new[] { 114, 1, 1, 1 }, new[] { Pref("Coins"), Pref("Diamonds"), Pref("Quest2"), Pref("Quest3") });
        Assert.Equal("<Color=Red>Zombie</Color> kill you, loser!", Label(End("ZombieGame", 0, 2, false), "elemenatedText"));
        Assert.DoesNotContain("interstitial", Scene.Output(() => End("Game", 0, 0, true, -1, "DisableADS")));
        // A win with 0 kills does not flag Quest3. The quest test further down gets the flag with
        // 3 kills.
        Assert.Equal(0, Pref("Quest3"));
    }

    /// <summary>Countdown; a held case lights a button; OpenCase spins and greys it, CloseCase returns.</summary>
    [Fact]
    public void Cases_CountdownButtonsOpenAndClose()
    {
        Scene.Load("MainMenu");
        // 4815 s after the last case, 10800 − 4815 = 5985 s are left in the three-hour wait, which
        // is 1:39:45. That is why the label starts with "1:39:".
        PlayerPrefs.SetString("LastCaseDate", DateTime.Now.AddSeconds(-4815).ToString());
        Engine.Step();
        var cases = Find<CaseController>();
        Assert.StartsWith("1:39:", Label(cases, "nextBonusLabel2"));
        PlayerPrefs.SetInt("Cases", 1);
        // LoadScene rather than Scene.Load, so the held case survives the reload.
        SceneManager.LoadScene("MainMenu");
        Engine.Step();
        cases = Find<CaseController>();
        Assert.Equal("00:00:00", Label(cases, "nextBonusLabel"));
        var buttons = Scene.Get<List<GameObject>>(cases, "cases");
        // With one case held, only the first button is white and clickable.
        Assert.Equal(new[] { Color.white, Color.gray, Color.gray }, buttons.Select(b => b.GetComponentInChildren<Image>().color));
        Assert.Equal(new[] { true, false, false }, buttons.Select(b => b.GetComponent<Button>().interactable));
        var roulete = Find<RouleteController>();
        cases.OpenCase();
        Assert.Equal("Item1", roulete.GetComponent<Animator>().currentState);
        // Opening the case uses it up.
        Assert.Equal(0, Pref("Cases"));
        // The button is only greyed after one more step, not as part of OpenCase itself.
        Engine.Step();
        Assert.False(buttons[0].GetComponent<Button>().interactable);
        var panels = new[] { roulete.GetComponent<CanvasGroup>(), Scene.Get<FadeGroup>(cases, "casesPanel").GetComponent<CanvasGroup>() };
        // The alphas are set to the opposite of the expected end state, so the fade that CloseCase
        // starts can be seen after 1.5 s.
        panels[0].alpha = 1;
        panels[1].alpha = 0;
        cases.CloseCase();
        Engine.Run(1.5f);
        Assert.Equal(new[] { 0f, 1f }, panels.Select(g => g.alpha));
    }

    /// <summary>No case 2:59 after the last; one at 3:01, its button lit, date restarted; none while one is held.</summary>
    [Fact]
    public void Cases_FreeCaseAfterThreeHoursNotBefore()
    {
        Scene.Load("MainMenu");
        // 179 minutes is just under the three-hour wait of 180, so one step must grant nothing.
        // 181 minutes, two lines down, must grant a case.
        PlayerPrefs.SetString("LastCaseDate", DateTime.Now.AddMinutes(-179).ToString());
        Engine.Step();
        Assert.Equal(0, Pref("Cases"));
        PlayerPrefs.SetString("LastCaseDate", DateTime.Now.AddMinutes(-181).ToString());
        Engine.Step();
        Assert.Equal(1, Pref("Cases"));
        Assert.True(Scene.Get<List<GameObject>>(Find<CaseController>(), "cases")[0].GetComponent<Button>().interactable);
        // Granting a case restarts the wait from the current time.
        Assert.True(DateTime.Parse(PlayerPrefs.GetString("LastCaseDate")) > DateTime.Now.AddMinutes(-1));
        // 400 minutes ago is well past the wait, but with a case already held nothing is added and
        // the date stays as set.
        var old = DateTime.Now.AddMinutes(-400).ToString();
        PlayerPrefs.SetString("LastCaseDate", old);
        Engine.Step();
        Assert.Equal(1, Pref("Cases"));
        Assert.Equal(old, PlayerPrefs.GetString("LastCaseDate"));
    }

    /// <summary>A spin bought for 100 pays item 1 in the popup; Collect hides it; the ad spins item 2.</summary>
    [Fact]
    public void Roulette_BuyAndFreeSpinPayPrizeInPopup()
    {
        Scene.Load("MainMenu");
        PlayerPrefs.SetInt("Coins", 150);
        var roulete = Find<RouleteController>();
        var prize = Find<RouletePrize>();
        var popup = prize.GetComponent<CanvasGroup>();
        roulete.BuyRoulete();
        Engine.Run(4.5f);
        // 150 − 100 for the spin is 50, and prize item 1 adds 50, giving 100. The RouteleID
        // counter moves from 0 to 1.
        Assert.Equal(new[] { 100f, 1, 1 }, new[] { Pref("Coins"), Pref("RouteleID"), popup.alpha });
        Assert.Equal("50 COINS", prize.prizeDescription.text);
        prize.Collect();
        Engine.Run(0.5f);
        Assert.Equal(0, popup.alpha);
        // FreeSpin goes through a rewarded ad, which prints "rewarded". The spin that follows pays
        // item 2, adding 100 to reach 200.
        Assert.Contains("rewarded", Scene.Output(roulete.FreeSpin));
        Engine.Run(4.5f);
        Assert.Equal(200, Pref("Coins"));
        Assert.Equal("100 COINS", prize.prizeDescription.text);
    }

    /// <summary>99 coins buy nothing, 100 do; item 7 pays 2 diamonds, item 8 a skin, then wraps to 0.</summary>
    [Fact]
    public void Roulette_RefusedUnderHundredAndWrapsAfterEighth()
    {
        Scene.Load("MainMenu");
        var roulete = Find<RouleteController>();
        var prize = Find<RouletePrize>().prizeDescription;
        PlayerPrefs.SetInt("Coins", 99);
        roulete.BuyRoulete();
        Engine.Run(4.5f);
        // At 99 coins the spin is refused: coins and the item counter stay unchanged.
        Assert.Equal(new[] { 99, 0 }, new[] { Pref("Coins"), Pref("RouteleID") });
        PlayerPrefs.SetInt("Coins", 100);
        // Index 6 is the seventh item. Paying it leaves 100 − 100 = 0 coins and 2 diamonds, and
        // moves the counter to 7.
        PlayerPrefs.SetInt("RouteleID", 6);
        roulete.BuyRoulete();
        Engine.Run(4.5f);
        Assert.Equal(new[] { 0, 2, 7 }, new[] { Pref("Coins"), Pref("Diamonds"), Pref("RouteleID") });
        Assert.Equal("2 DIAMOND", prize.text);
        roulete.StartFreeSpin();
        Engine.Run(4.5f);
        // Index 7 is the eighth and last item. Its revard names the skin to own, and after it the
        // counter wraps to 0.
        var skin = Scene.Get<List<RouleteItem>>(roulete, "items")[7].revard;
        Assert.Equal(new[] { 1, 0 }, new[] { Pref("Skin" + skin), Pref("RouteleID") });
        Assert.Equal("SKIN", prize.text);
    }

    /// <summary>A win with 3 kills flags Quest3, collected for 150 once; the label.</summary>
    [Fact]
    public void Quests_MatchFlagsQuestCollectedForCoins()
    {
        // Back leaves for the menu by a scene load that keeps the Quest3 flag the match set.
        End("Game", 0, 3, true).Back();
        var coins = Pref("Coins");
        // A day is 1440 minutes, and 1440 − 150 = 1290 minutes, which is 21:30. A few seconds have
        // passed since, so the label reads 21:29:….
        PlayerPrefs.SetString("LastQuestsDate", DateTime.Now.AddMinutes(-150).ToString());
        Engine.Step();
        Assert.StartsWith("Next after 21:29:", Label(Find<QuestController>(), "nextQuestLabel"));
        Assert.True(Quest(3).gameObject.activeSelf && Quest(3).interactable);
        Quest(3).onClick.Invoke();
        Assert.Equal(coins + 150, Pref("Coins"));
        Assert.False(Quest(3).interactable);
    }

    /// <summary>Reloaded: collected stays dead, flagged open, unflagged hidden.</summary>
    [Fact]
    public void Quests_CollectedOnlyOnce()
    {
        Scene.Load("MainMenu");
        PlayerPrefs.SetInt("Quest1", 1);
        PlayerPrefs.SetInt("Quest2", 1);
        // Prefs survive this reload, so the flags set above are what the quest list is built from.
        SceneManager.LoadScene("MainMenu");
        // Collects quest 1. The reload below checks that the collected state is kept.
        Quest(1).onClick.Invoke();
        SceneManager.LoadScene("MainMenu");
        Assert.Equal(new[] { true, false, true, true, false }, new[] { Quest(1).gameObject.activeSelf, Quest(1).interactable,
            Quest(2).gameObject.activeSelf, Quest(2).interactable, Quest(3).gameObject.activeSelf });
    }

    /// <summary>
    /// Once 25 hours have passed, more than a day, one step clears each quest flag and its _collect
    /// flag and restarts LastQuestsDate from now.
    /// </summary>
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

    /// <summary>Tabs; an unowned skin refused, an owned one saved, marked, worn; the ad adds 30.</summary>
    [Fact]
    public void Skins_TabsChoosingAndWornInMatch()
    {
        Scene.Load("MainMenu");
        var shop = Find<ShopController>();
        var tabs = new[] { Scene.Get<Text>(shop, "skinsButton"), Scene.Get<Text>(shop, "coinsButton") };
        shop.OpenCoins();
        Assert.Equal(new[] { Color.gray, Color.white }, tabs.Select(t => t.color));
        shop.OpenSkins();
        Assert.Equal(new[] { Color.white, Color.gray }, tabs.Select(t => t.color));
        var skins = Scene.Get<List<SkinElement>>(shop, "skinsElements");
        var select = Scene.Get<Button>(skins[1], "selectButton");
        // Element 1 selects SkinID 2, which is not owned yet, so SkinID stays 0.
        select.onClick.Invoke();
        Assert.Equal(0, Pref("SkinID"));
        PlayerPrefs.SetInt("Skin2", 1);
        // UpdateUI has to run after the ownership flag is set before the same button will accept
        // it.
        shop.UpdateUI();
        select.onClick.Invoke();
        Assert.Equal(2, Pref("SkinID"));
        // Only element 1 shows the selected mark.
        Assert.Equal(new[] { false, true, false }, skins.Select(s => Active(s, "selected")));
        Find<ShopElement>().WatchVideo();
        // Coins started at 0 after the load, so the video added exactly 30.
        Assert.Equal(30, Pref("Coins"));
        SceneManager.LoadScene("Game");
        Engine.Step();
        var player = GameController.instance.player.GetComponent<PlayerSkin>();
        // SkinID 2 is drawn with sprite index 1 in the player's skins array.
        Assert.Same(Scene.Get<Sprite[]>(player, "skins")[1], player.GetComponent<SpriteRenderer>().sprite);
    }

    /// <summary>G writes Test*.png at 2x; SaveScreenshotToFile writes a screen-sized PNG.</summary>
    [Fact]
    public void Screenshots_GAndSaveToFileWritePngs()
    {
        Scene.Load("Game");
        // Files that already exist are noted first, so only the shots from the G press are checked
        // and deleted.
        var before = Directory.GetFiles(".", "Test*.png");
        Input.pressed.Add(KeyCode.G);
        Engine.Step();
        var shots = Directory.GetFiles(".", "Test*.png").Except(before).ToArray();
        var path = Path.Combine(Path.GetTempPath(), "MenuTests.png");
        ScreenShoot.SaveScreenshotToFile(path);
        var png = File.ReadAllBytes(path);
        var g = shots.Select(File.ReadAllBytes).ToArray();
        File.Delete(path);
        shots.ToList().ForEach(File.Delete);
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
        // Offsets 18 and 22 are the low two bytes of the PNG header's width and height. The screen
        // is 1280 × 720, and the G shot's width of 2560 is twice 1280.
        Assert.Equal(new[] { 1280, 720, 2560 }, new[] { Int(png, 18), Int(png, 22), Int(g[0], 18) });
    }

    /// <summary>A reported score shows on the leaderboard.</summary>
    [Fact]
    public void PlayServices_ReportedScoreShownOnLeaderboard()
    {
        Scene.Load("MainMenu");
        var services = Find<GPServicesWorker>();
        services.SetLeaderboardScore(4321);
        // The leaderboard prints the score reported just before, so ": 4321" must appear in the
        // output.
        Assert.Contains(": 4321", Scene.Output(services.ShowLeaderboard));
    }

    /// <summary>A banner as a match starts, the interstitial when H dies.</summary>
    [Fact]
    public void Ads_BannerAtStartInterstitialAtEnd()
    {
        Assert.Contains("banner", Scene.Output(() => Scene.Load("Game")));
        Engine.Step();
        // Killing H after one step must print the interstitial.
        Assert.Contains("interstitial", Scene.Output(() => GameController.instance.player.GetComponent<PlayerParams>().Damage(1000, null)));
    }
}
