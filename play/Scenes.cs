// The scenes of the game, built in code with the real classes as Unity's loader builds them from the
// scene and prefab assets (not in the repository). Serialized fields are set by reflection before Awake.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CnControls;
using UnityEngine;
using UnityEngine.UI;
using Type = PlayerIvent.ObjectType;

/// <summary>
/// Builds each scene as a tree of GameObjects and components, filling every serialized field
/// through Set by its name with its value passed as an object.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer numbers for characters and obstacles; masks are built from them as bits, so 1 &lt;&lt;
    /// Obstacle is 2048.
    /// </summary>
    const int Player = 8, Bot = 9, Zombie = 10, Obstacle = 11;

    public static void Register()
    {
        // These calls only register the builders, and each runs when its scene name is loaded; the
        // two match scenes differ only in GameMode.
        Engine.RegisterScene("Game", () => BuildMatch(GameController.GameMode.Normal));
        Engine.RegisterScene("ZombieGame", () => BuildMatch(GameController.GameMode.Zombie));
        Engine.RegisterScene("MainMenu", BuildMenu);
    }

    /// <summary>
    /// Sets fields by name, private ones and those of base classes too: name, value, name, value...
    /// </summary>
    public static T Set<T>(T target, params object[] fields)
    {
        // Walks the list in pairs: an even index holds the field's name and the next index the
        // value to store.
        for (var i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            // Searches the target's own type first, then each base type in turn, so a private
            // field declared on a base class is found too.
            for (var t = target.GetType(); field == null; t = t.BaseType)
            {
                field = t.GetField((string)fields[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
            var value = fields[i + 1];
            // LayerMask fields are built from an int, so 1 << Obstacle becomes a mask of 2048;
            // every other value is stored as given and must already have the field's type.
            field.SetValue(target, field.FieldType == typeof(LayerMask) ? (LayerMask)(int)value : value);
        }
        // Returns the same object, so a call can set fields and hand the object on, as Add and
        // AddWeapon do.
        return target;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        return Set(go.AddComponent<T>(), fields);
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, int layer = 0)
    {
        var go = new GameObject(name);
        go.layer = layer;
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        // The position is set after parenting, so x and y are relative to the parent, or to the
        // world when there is none.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // Prefabs are kept inactive; Instantiate makes an active copy.
    static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static GameObject Drawn(string name, GameObject parent = null)
    {
        var go = Obj(name, parent);
        // Each drawn object gets its own blank sprite, and having a SpriteRenderer also makes Look
        // list it.
        go.AddComponent<SpriteRenderer>().sprite = new Sprite();
        return go;
    }

    static void Circle(GameObject go, float radius, bool trigger)
    {
        var c = go.AddComponent<CircleCollider2D>();
        c.radius = radius;
        c.isTrigger = trigger;
    }

    static void Box(GameObject go, float size, bool trigger)
    {
        var c = go.AddComponent<BoxCollider2D>();
        c.size = Vector2.one * size;
        c.isTrigger = trigger;
    }

    static void Body(GameObject go, float drag)
    {
        go.AddComponent<Rigidbody2D>().drag = drag;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static FadeGroup Panel(string name, GameObject parent, float alpha)
    {
        var go = Obj(name, parent);
        go.AddComponent<CanvasGroup>().alpha = alpha;
        return go.AddComponent<FadeGroup>();
    }

    // A hidden object that shows its text while active: a button with its caption, or a mark.
    static GameObject Caption(string name, GameObject parent, string text, bool button = true)
    {
        var go = Inactive(Obj(name, parent));
        if (button)
        {
            go.AddComponent<Button>();
        }
        go.AddComponent<Text>().text = text;
        return go;
    }

    /// <summary>
    /// A character: body, hands, inventory, skin and its weapons (all guns, or the Hand only).
    /// </summary>
    static GameObject Character(string name, int layer, bool human, bool zombie, GameObject bullet,
        Dictionary<Type, GameObject> pickups)
    {
        // A character is drawn, has a Rigidbody2D without drag and a solid 0.5 circle collider,
        // and sits on the layer that the bots' targetLayer masks pick it by.
        var go = Drawn(name);
        go.layer = layer;
        Body(go, 0);
        Circle(go, 0.5f, false);
        GameObject left = Drawn("LeftHand", go), right = Drawn("RightHand", go);
        left.AddComponent<Animator>();
        right.AddComponent<Animator>();
        // The hands sit 0.35 units to each side and 0.35 ahead, in the character's local space.
        left.transform.localPosition = new Vector3(-0.35f, 0.35f, 0);
        right.transform.localPosition = new Vector3(0.35f, 0.35f, 0);
        // Zombies are tinted pale green; all other characters keep white.
        Add<PlayerParams>(go, "leftHand", left, "rightHand", right, "color", zombie ? new Color(0.5f, 0.9f, 0.5f) : Color.white);
        go.AddComponent<PlayerIvent>();
        go.AddComponent<PlayerWeapons>();
        // Only the human avatars get movement and attack; BuildMatch gives the bots PlayerAI
        // instead.
        if (human)
        {
            go.AddComponent<PlayerMovement>();
            go.AddComponent<PlayerAttack>();
        }
        Add<PlayerSkin>(go, "skins", new[] { new Sprite(), new Sprite(), new Sprite() });
        // Every character carries the Hand, and a zombie carries nothing else.
        AddWeapon<Hand>(go, Type.Hand, "damage", 10, "shootSpeed", 0.5f);
        if (!zombie)
        {
            // The numbers are damage, shootSpeed, maxAmmo, accuracy and bulletSpeed; the Sniper,
            // for example, gets 60 damage, 1.5, 10 rounds, accuracy 0 and speed 1500.
            Gun(go, Type.Pistol, bullet, pickups, 20, 0.5f, 30, 2, 1000);
            Gun(go, Type.Automatic, bullet, pickups, 10, 0.15f, 60, 6, 1000);
            Gun(go, Type.Sniper, bullet, pickups, 60, 1.5f, 10, 0, 1500);
            Gun(go, Type.ShootGun, bullet, pickups, 10, 1, 12, 8, 800);
        }
        return go;
    }

    static GameObject AddWeapon<T>(GameObject owner, Type type, params object[] fields) where T : Weapon
    {
        // The weapon is a child named after its type, such as "Pistol", on its owner's layer.
        var go = Obj(type.ToString(), owner, 0, 0, owner.layer);
        // Shots leave from 0.8 units along the weapon's local y.
        var shootPos = Obj("ShootPos", go, 0, 0.8f);
        // objectType and shootPos are set first and the caller's fields after them, so a name
        // given twice keeps the later value.
        Set(Add<T>(go, "objectType", type, "shootPos", shootPos.transform), fields);
        // Only the Hand starts active; the guns stay as inactive children.
        go.SetActive(type == Type.Hand);
        return go;
    }

    static void Gun(GameObject owner, Type type, GameObject bullet, Dictionary<Type, GameObject> pickups,
        int damage, float shootSpeed, int maxAmmo, float accuracy, float bulletSpeed)
    {
        // dropedWeapon is the pickup prefab of the same type, so pickups must already hold every
        // gun type; each gun's shots have a liveTime of 1.
        var go = AddWeapon<ShootGun>(owner, type, "bullet", bullet, "dropedWeapon", pickups[type], "damage", damage,
            "shootSpeed", shootSpeed, "maxAmmo", maxAmmo, "accuracy", accuracy, "bulletSpeed", bulletSpeed,
            "liveTime", 1f, "shootSound", new AudioClip(), "soundCurve", new AnimationCurve());
        // The clipping mask holds only the Obstacle layer, the layer that rocks and crates are put
        // on.
        Add<WeaponClipping>(go, "mask", 1 << Obstacle);
    }

    /// <summary>
    /// A thing lying on the ground: a trigger with a Rigidbody2D that drags it to a stop.
    /// </summary>
    static GameObject Pickup(string name)
    {
        var go = Inactive(Drawn(name));
        // Drag 3 slows a pushed pickup to a stop, and the trigger circle lets characters overlap
        // it instead of colliding.
        Body(go, 3);
        Circle(go, 0.5f, true);
        return go;
    }

    static Loot[] LootList(params object[] entries)
    {
        // Entries come as object and chance pairs, and integer division drops a trailing unpaired
        // entry, so 12 entries give 6 loot.
        var list = new Loot[entries.Length / 2];
        for (var i = 0; i < list.Length; i++)
        {
            // Each object must be a GameObject and each chance a boxed int, or the cast throws.
            list[i] = new Loot { lootObject = (GameObject)entries[2 * i], chance = (int)entries[2 * i + 1] };
        }
        return list;
    }

    static void BuildMatch(GameController.GameMode mode)
    {
        var zombieMode = mode == GameController.GameMode.Zombie;
        var controller = Obj("GameController");
        var game = controller.AddComponent<GameController>();
        // Both zone circles are 50-unit triggers on layer 2, Unity's built-in Ignore Raycast
        // layer.
        var zoneMask = Obj("ZoneMask", null, 0, 0, 2);
        Circle(zoneMask, 50, true);
        zoneMask.AddComponent<ZoneObject>();
        var zoneDebug = Obj("ZoneDebug", null, 0, 0, 2);
        Circle(zoneDebug, 50, true);
        zoneDebug.AddComponent<PseudoZone>();
        // The ZoneController sits on the GameController's own object.
        Add<ZoneController>(controller, "zoneMask", zoneMask, "zoneDebug", zoneDebug, "sizeSpeed", 0.05f);
        // Commands' move and aim write these joysticks' delta and used through GameController.
        var movementJoy = Obj("MovementJoystick").AddComponent<SimpleJoystick>();
        var aimingJoy = Obj("AimingJoystick").AddComponent<SimpleJoystick>();

        // Prefabs.
        var particles = Inactive(Obj("Particles"));
        particles.AddComponent<AutoDestroy>();
        // The bullet prefab is a small 0.1 trigger circle with an undragged body.
        var bullet = Inactive(Drawn("Bullet"));
        Body(bullet, 0);
        Circle(bullet, 0.1f, true);
        bullet.AddComponent<Bullet>();
        var pickups = new Dictionary<Type, GameObject>();
        foreach (var type in new[] { Type.Pistol, Type.Automatic, Type.Sniper, Type.ShootGun })
        {
            // Pickups are named after their type, such as "SniperPickup", and each holds 20 ammo.
            pickups[type] = Pickup(type + "Pickup");
            Add<WeaponObject>(pickups[type], "objectType", type, "ammo", 20);
        }
        var healthKit = Pickup("HealthKit");
        var ammoKit = Pickup("AmmoKit");
        // Each kit gets its Animator on a child named Anim.
        Obj("Anim", healthKit).AddComponent<Animator>();
        Obj("Anim", ammoKit).AddComponent<Animator>();
        healthKit.AddComponent<HealthKit>();
        ammoKit.AddComponent<AmmoKit>();

        var player = Character("Player", Player, true, false, bullet, pickups);
        player.tag = "Player";
        // In Zombie mode GameController.Start activates the avatar the human is given.
        player.SetActive(!zombieMode);
        // The zombie avatar is on the Zombie layer, like the zombie bots.
        var zombiePlayer = Inactive(Character("ZombiePlayer", Zombie, true, true, bullet, pickups));
        zombiePlayer.tag = "Player";
        var aiPlayer = Inactive(Character("AIPlayer", Bot, false, false, bullet, pickups));
        // Normal bots target layer 8 (Player) in a normal match and layer 10 (Zombie) in Zombie
        // mode.
        Add<PlayerAI>(aiPlayer, "botType", PlayerAI.BotType.Normal, "targetLayer", 1 << (zombieMode ? Zombie : Player));
        var aiZombie = Inactive(Character("AIZombie", Zombie, false, true, bullet, pickups));
        // Zombie bots target both the Player and Bot layers: 256 | 512 = 768.
        Add<PlayerAI>(aiZombie, "botType", PlayerAI.BotType.Zombie, "targetLayer", 1 << Player | 1 << Bot);

        var zoneTimes = new List<ZoneTimes>();
        // Five zone phases lasting 30, 30, 20, 20 and 10, all with a zone speed of 2.
        foreach (var time in new[] { 30f, 30, 20, 20, 10 })
        {
            zoneTimes.Add(new ZoneTimes { moveZonetime = time, zoneSpeed = 2 });
        }
        // A Zombie match starts Waiting and a normal one Starting, with startGameTime 10.
        Set(game, "gameMode", mode, "gameState", zombieMode ? GameController.GameState.Waiting : GameController.GameState.Starting,
            "startGameTime", 10, "zoneTimes", zoneTimes, "player", player, "zombiePlayer", zombiePlayer, "aiPlayer", aiPlayer,
            "aiZombie", aiZombie, "movementJoy", movementJoy, "aimingJoy", aimingJoy, "isMobile", false);

        var camera = Obj("Main Camera");
        // A z of -10 puts the camera behind the plane; Look's ground distances ignore it.
        camera.transform.position = new Vector3(0, 0, -10);
        // The MainCamera tag is what Camera.main looks for, so Look finds this camera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraFolow>();
        camera.AddComponent<ScreenShoot>();
        camera.AddComponent<Fps>();

        var canvas = Obj("Canvas");
        // The end panel starts fully transparent, with alpha 0.
        var end = Panel("EndPanel", canvas, 0).gameObject;
        var doubleCoins = Caption("DoubleCoinsButton", end, "x2 coins");
        var gameEndUI = Add<GameEndUI>(end, "elemenatedText", Label("EndMessage", end), "playerRank", Label("EndRank", end),
            "gameTime", Label("EndTime", end), "kills", Label("EndKills", end), "coins", Label("EndCoins", end),
            "xxButton", doubleCoins, "diamond", Caption("Diamond", end, "+1 diamond", false));
        // The pickup button starts inactive; GameUI.SetPickupObject activates it.
        var pickupButton = Caption("PickupButton", canvas, "Pick up");
        var gameUI = Add<GameUI>(canvas, "gameTimeText", Label("GameTime", canvas), "playersText", Label("PlayersText", canvas),
            "zombiesText", Label("ZombiesText", canvas), "healthText", Label("HealthText", canvas),
            "killsText", Label("KillsText", canvas), "medkitsText", Label("MedkitsText", canvas),
            "ammoText", Label("AmmoText", canvas), "pickupButton", pickupButton, "gameEndUI", gameEndUI);
        // The buttons that no script wires itself are wired in the scene asset.
        pickupButton.GetComponent<Button>().onClick.AddListener(gameUI.Pickup);
        doubleCoins.GetComponent<Button>().onClick.AddListener(gameEndUI.MultCoinsRequest);
        var notification = Label("Notification", canvas);
        // Notification and UsingUI are each given the Text on their own object.
        Add<Notification>(notification.gameObject, "text", notification);
        var usingText = Label("Using", canvas);
        Add<UsingUI>(usingText.gameObject, "text", usingText);

        // The island's prefabs for WorldGen.
        var tree = Inactive(Drawn("Tree"));
        // Trees are triggers and not on the Obstacle layer, so characters and gun clipping pass
        // through them.
        Circle(tree, 0.5f, true);
        Add<WoodObject>(tree, "woodSprites", new[] { new Sprite(), new Sprite(), new Sprite() },
            "destroyParticles", particles, "damageParticles", particles);
        Add<ObjectParticle>(tree, "particle", particles);
        var rock = Inactive(Drawn("Rock"));
        // Rocks and crates get solid 1-unit boxes on the Obstacle layer, which WeaponClipping's
        // mask covers.
        rock.layer = Obstacle;
        Box(rock, 1, false);
        Add<WorldObject>(rock, "randomSize", true, "randomRotation", true, "randomSizePower", 0.3f,
            "destroyParticles", particles, "damageParticles", particles);
        // The same loot list serves the crates and WorldGen.
        var loot = LootList(healthKit, 30, ammoKit, 30, pickups[Type.Pistol], 30, pickups[Type.Automatic], 20,
            pickups[Type.Sniper], 10, pickups[Type.ShootGun], 20);
        var crate = Inactive(Drawn("Crate"));
        crate.layer = Obstacle;
        Box(crate, 1, false);
        Add<LootObject>(crate, "loot", loot, "destroyParticles", particles, "damageParticles", particles);
        crate.AddComponent<CrateObject>();
        var buildings = new GameObject[2];
        for (var i = 0; i < 2; i++)
        {
            var house = Inactive(Drawn("House" + (i + 1)));
            // Each building is a 6-unit trigger box with a drawn Roof child whose SpriteRenderer
            // HouseObject holds.
            Box(house, 6, true);
            Add<HouseObject>(house, "roof", Drawn("Roof", house).GetComponent<SpriteRenderer>());
            // Four inactive hint objects named by angle are children of the house.
            Add<ShowHelp>(house, "rootObject", house, "fObject", Inactive(Obj("Hint0", house)), "tObject", Inactive(Obj("Hint90", house)),
                "foObject", Inactive(Obj("Hint180", house)), "ttObject", Inactive(Obj("Hint270", house)));
            // The true argument includes the inactive hints; the Roof child does not match "Hint".
            foreach (var hint in house.GetComponentsInChildren<Transform>(true))
            {
                // The hints stay upright however the building is turned.
                if (hint.gameObject.name.StartsWith("Hint"))
                {
                    hint.gameObject.AddComponent<DisableRotation>();
                }
            }
            buildings[i] = house;
        }
        // rock2 is the crate prefab, and buldings holds House1 and House2.
        Add<WorldGen>(Obj("WorldGen"), "grass", Inactive(Drawn("Grass")), "sand", Inactive(Drawn("Sand")),
            "water", Inactive(Drawn("Water")), "wood", tree, "rock1", rock, "rock2", crate, "buldings", buildings,
            "loot", loot, "regen", true, "xScale", 0.1f, "buildingGenVal", 0.7f, "woodGenVal", 0.6f,
            "rockGenVal", 0.75f, "lootGenValue", 0.8f);
    }

    static void BuildMenu()
    {
        // The shop: the skin elements first, so that they wake before ShopController updates them.
        var shop = Obj("Shop");
        // The skins panel starts visible (alpha 1) and the coins panel hidden (alpha 0), matching
        // the white and gray tab colours.
        var skins = Panel("SkinsPanel", shop, 1);
        var elements = new List<SkinElement>();
        // Three skin elements with ids 1 to 3, each with an image, a hidden Selected mark and a
        // select button.
        for (var id = 1; id <= 3; id++)
        {
            var element = Obj("Skin" + id, skins.gameObject);
            var image = element.AddComponent<Image>();
            image.sprite = new Sprite();
            var selected = Caption("Skin" + id + "Selected", element, "Selected", false);
            elements.Add(Add<SkinElement>(element, "id", id, "skinSprite", image, "selected", selected,
                "selectButton", Obj("Skin" + id + "Select", element).AddComponent<Button>()));
        }
        var coins = Panel("CoinsPanel", shop, 0);
        coins.gameObject.AddComponent<ShopElement>();
        var skinsTab = Label("SkinsTab", shop, "Skins");
        var coinsTab = Label("CoinsTab", shop, "Coins");
        skinsTab.color = Color.white;
        coinsTab.color = Color.gray;
        Add<ShopController>(shop, "skinsElements", elements, "skins", skins, "coins", coins,
            "skinsButton", skinsTab, "coinsButton", coinsTab);

        // The roulette and its prize popup.
        var popup = Panel("PrizePopup", null, 0).gameObject;
        var skinPreview = Obj("PrizeSkin", popup).AddComponent<Image>();
        var prize = Add<RouletePrize>(popup, "skinPreview", skinPreview, "prizeDescription", Label("PrizeText", popup),
            "coinsPreview", new List<GameObject> { Obj("PrizeCoins", popup), Obj("PrizeCoinsBig", popup) },
            "diamondPreview", Obj("PrizeDiamond", popup));
        var roulete = Panel("RoulettePanel", null, 0);
        roulete.gameObject.AddComponent<Animator>();
        var items = new List<RouleteItem>();
        // Type and reward pairs for the eight roulette items; the Skin items carry a reward of 0.
        var kinds = new object[] { RouleteItem.RouleteItemType.Coins, 50, RouleteItem.RouleteItemType.Coins, 100,
            RouleteItem.RouleteItemType.Diamond, 1, RouleteItem.RouleteItemType.Skin, 0, RouleteItem.RouleteItemType.Coins, 1000,
            RouleteItem.RouleteItemType.Coins, 50, RouleteItem.RouleteItemType.Diamond, 2, RouleteItem.RouleteItemType.Skin, 0 };
        for (var i = 0; i < 8; i++)
        {
            // Item i + 1 takes entries 2i and 2i + 1, so Item3 gets Diamond with a reward of 1.
            items.Add(Add<RouleteItem>(Obj("Item" + (i + 1), roulete.gameObject), "type", kinds[2 * i], "revard", kinds[2 * i + 1]));
        }
        var spinButton = Caption("SpinButton", roulete.gameObject, "Spin");
        // skins here is the shop's skins panel object.
        Add<RouleteController>(roulete.gameObject, "roulete", roulete.gameObject, "skins", skins.gameObject,
            "spinButton", spinButton, "altButtons", Panel("AltButtons", roulete.gameObject, 1),
            "items", items, "rouletePrize", prize);

        // The cases.
        var cases = Obj("Cases");
        var caseButtons = new List<GameObject>();
        for (var i = 1; i <= 3; i++)
        {
            var button = Obj("Case" + i, cases);
            button.AddComponent<Button>();
            Obj("Box", button).AddComponent<Image>();
            caseButtons.Add(button);
        }
        GameObject timerRoulete = Obj("CaseTimerRoulette", roulete.gameObject), timerMenu = Obj("CaseTimerMenu", cases);
        var caseController = Add<CaseController>(cases, "rouletePanel", roulete, "casesPanel", Panel("CasesPanel", cases, 1),
            "nextBonusTimerInRoulete", timerRoulete, "nextBonusTimerInMenu", timerMenu,
            "nextBonusLabel", Label("NextCaseRoulette", timerRoulete), "nextBonusLabel2", Label("NextCaseMenu", timerMenu),
            "cases", caseButtons);
        // Every case button and the spin button share the one OpenCase listener.
        foreach (var button in caseButtons.Append(spinButton))
        {
            button.GetComponent<Button>().onClick.AddListener(caseController.OpenCase);
        }

        // The quests.
        var quests = Obj("Quests");
        var questItems = new List<QuestItem>();
        for (var i = 1; i <= 3; i++)
        {
            var item = Obj("Quest" + i, quests);
            // Rewards are 50, 100 and 150 for Quest1 to Quest3, and each questID matches its
            // object's name.
            questItems.Add(Add<QuestItem>(item, "revard", 50 * i, "questID", "Quest" + i,
                "collectButton", Obj("Quest" + i + "Collect", item).AddComponent<Button>()));
        }
        Add<QuestController>(quests, "questsItems", questItems, "nextQuestLabel", Label("NextQuest", quests));

        Obj("GPServices").AddComponent<GPServicesWorker>();
    }
}
