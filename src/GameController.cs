/*
 * Runs one match: it places the human, spawns AI-controlled characters over time, counts down,
 * then steps the zone through the stages in zoneTimes until an end condition in Update fires.
 * Other scripts reach it through the static instance. In Zombie mode the human becomes a zombie
 * one time in four. ZoneController moves the zone once a stage's wait is over, then calls
 * ZoneEndMovement back to pick the next target.
 */
using System.Collections;
using System.Collections.Generic;
using CnControls;
using garlavio.ad;
using GooglePlayGames;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public enum GameMode
    {
        Normal,
        Zombie
    }

    public enum GameState
    {
        Waiting,
        Starting,
        InGame,
        Paused,
        GameEnd
    }

    public GameMode gameMode;
    /// <summary>
    /// Goes Waiting, Starting, InGame, GameEnd in the shown code; Update acts only in Starting and
    /// InGame, and only the zombie spawner sets Starting.
    /// </summary>
    public GameState gameState;

    [Header("UI"), SerializeField] private GameObject controlsPanel;

    [Header("Controls")]
    [SerializeField]
    public bool isMobile;

    [SerializeField] public SimpleJoystick movementJoy;
    [SerializeField] public SimpleJoystick aimingJoy;

    /// <summary>
    /// Countdown length in seconds once gameState is Starting; the first message in Start says 10s
    /// whatever this value is.
    /// </summary>
    [Header("Params"), SerializeField] private int startGameTime = 10;
    public bool isZombie;
    
    /// <summary>
    /// Survivor side, with the human in it unless the human is a zombie; Update ends the match
    /// based on its Count.
    /// </summary>
    [SerializeField] public List<GameObject> players = new List<GameObject>();

    public bool endingGame;
    [SerializeField] public List<GameObject> zombies = new List<GameObject>();


    public static GameController instance;
    /// <summary>
    /// Index of the current stage in zoneTimes; after the final move it passes the last index,
    /// which stops further zone timing.
    /// </summary>
    public int currentZone;

    [SerializeField]
    private List<ZoneTimes> zoneTimes = new List<ZoneTimes>();

    private ZoneController zoneController;

    public GameObject aiPlayer;
    public GameObject aiZombie;
    public GameObject player;
    public GameObject zombiePlayer;

    private float startGameTimer;
    public float zoneMoveTimer;
    public float endGameTimer;

    private void Awake()
    {
        AdsMaster.ShowBanner(null);
        zoneController = GetComponent<ZoneController>();
        instance = this;
        // The human is found by tag unless assigned, while zombiePlayer has no such fallback.
        // Integer Random.Range excludes its maximum, so both avatars start at whole coordinates
        // from -45 to 44.
        if(player == null) player = GameObject.FindGameObjectWithTag("Player");
        player.transform.position = new Vector3(Random.Range(-45, 45), Random.Range(-45, 45), 0);
        zombiePlayer.transform.position = new Vector3(Random.Range(-45, 45), Random.Range(-45, 45), 0);
    }

    private void Start()
    {
        Notification.Show("Starting after 10s", Color.white);
        if (gameMode == GameMode.Normal)
        {
            players.Add(player);
            StartCoroutine(ISpawnPlayers());
        }

        if (gameMode == GameMode.Zombie)
        {
            gameState = GameState.Waiting;

            // Values 0 to 3, so the human starts as a zombie with a one-in-four chance.
            var value = Random.Range(0, 4);
            if (value == 3)
            {
                zombiePlayer.SetActive(true);
                player = zombiePlayer;
                zombies.Add(player);
                Notification.Show("You are now a zombie!\nKill everyone", Color.red);
                isZombie = true;
            }
            if (value != 3)
            {
                player.SetActive(true);
                players.Add(player);
                Notification.Show("You're a player! Try to survive", Color.red);
            }

            StartCoroutine(ISpawnZombies());
        }

        // Set after the choice above so the camera tracks whichever avatar the human controls.
        CameraFolow.cameraFolow.player = player;
    }

    IEnumerator ISpawnPlayers()
    {
        // 98 AI players plus the human make 99 entries; at 0.1 s apart the spawning takes about
        // 9.8 s.
        for (var i = 0; i < 98; i++)
        {
            var p = Instantiate(aiPlayer, new Vector3(Random.Range(-45, 45), Random.Range(-45, 45), 0),
                Quaternion.identity);
            players.Add(p);
            yield return new WaitForSeconds(0.1f);
            GameUI.instance.UpdateUI();
        }
    }

    IEnumerator ISpawnZombies()
    {
        // Both branches end with 30 survivors and 70 zombies counting the human: 30 friends plus a
        // zombie human, or 29 friends plus a survivor human. The countdown starts while zombies
        // are still appearing.
        if (isZombie)
        {
            for (var i = 0; i < 30; i++)
            {
                var p = Instantiate(aiPlayer, new Vector3(Random.Range(-45, 45), Random.Range(-45, 45), 0),
                    Quaternion.identity);
                p.GetComponent<PlayerAI>().botType = PlayerAI.BotType.Friend;
                players.Add(p);
                yield return new WaitForSeconds(0.1f);
                GameUI.instance.UpdateUI();
            }
            gameState = GameState.Starting;
            for (var i = 0; i < 69; i++)
            {
                var p = Instantiate(aiZombie, new Vector3(Random.Range(-45, 45), Random.Range(-45, 45), 0),
                    Quaternion.identity);
                zombies.Add(p);
                yield return new WaitForSeconds(0.1f);
                GameUI.instance.UpdateUI();
            }
        }
        else
        {
            for (var i = 0; i < 29; i++)
            {
                var p = Instantiate(aiPlayer, new Vector3(Random.Range(-45, 45), Random.Range(-45, 45), 0),
                    Quaternion.identity);
                p.GetComponent<PlayerAI>().botType = PlayerAI.BotType.Friend;
                players.Add(p);
                yield return new WaitForSeconds(0.1f);
                GameUI.instance.UpdateUI();
            }

            gameState = GameState.Starting;
            for (var i = 0; i < 70; i++)
            {
                var p = Instantiate(aiZombie, new Vector3(Random.Range(-45, 45), Random.Range(-45, 45), 0),
                    Quaternion.identity);
                zombies.Add(p);
                yield return new WaitForSeconds(0.1f);
                GameUI.instance.UpdateUI();
            }
        }
    }

    /// <summary>
    /// Called by ZoneController when the zone reaches its target. It advances the stage and, while
    /// stages remain, picks the next target and announces that stage's wait.
    /// </summary>
    public void ZoneEndMovement()
    {
        zoneController.movement = false;
        currentZone++;
        if (gameMode == GameMode.Zombie)
        {
            if (currentZone < zoneTimes.Count)
            {
                NewZone();
                Notification.Show("Zone come after " + zoneTimes[currentZone].moveZonetime + " seconds", Color.cyan);
            }
        }
        else if (currentZone < zoneTimes.Count)
        {
            NewZone();
            Notification.Show("Zone come after " + zoneTimes[currentZone].moveZonetime + " seconds", Color.cyan);
        }
    }

    void Update()
    {
        if (gameState == GameState.Starting)
        {
            startGameTimer += Time.deltaTime;
            // Shows minutes and whole seconds without padding, e.g. after 3.4 s of 10 it shows
            // 0:6; the notification is refreshed every frame.
            var t = System.TimeSpan.FromSeconds(startGameTime - startGameTimer);
            GameUI.instance.gameTimeText.text = t.Minutes + ":" + t.Seconds;
            Notification.Show("Starting after " + t.Seconds + "s", Color.white);
            if (startGameTimer >= startGameTime)
            {
                StartGame();
                // currentZone is still 0 here, so zoneTimes needs at least one entry.
                Notification.Show("Zone come after " + zoneTimes[currentZone].moveZonetime + " seconds", Color.cyan);
            }
        }

        if (gameState == GameState.InGame)
        {
            if (gameMode == GameMode.Normal)
            {
                // Normal mode ends when at most one survivor is left; Zombie mode below ends when
                // none are.
                if (players.Count < 2)
                {
                    gameState = GameState.GameEnd;
                    GameUI.instance.EndGame(player.GetComponent<PlayerParams>(), true);
                }
            }

            if (gameMode == GameMode.Zombie)
            {
                if (players.Count < 1)
                {
                    gameState = GameState.GameEnd;
                    GameUI.instance.EndGame(player.GetComponent<PlayerParams>(), true);
                }

                // The final phase starts two stages before the end, e.g. with 5 stages once
                // currentZone reaches 3, and runs a 60-second survival timer.
                if (currentZone >= zoneTimes.Count - 2)
                {
                    endGameTimer += Time.deltaTime;
                    if (endGameTimer < 60)
                    {
                        endingGame = true;
                        var t = System.TimeSpan.FromSeconds(60 - endGameTimer);
                        GameUI.instance.gameTimeText.text = t.Minutes + ":" + t.Seconds;
                        Notification.Show("Survive " + t.Seconds + " seconds", Color.white);
                    }

                    // Setting GameEnd stops every branch of Update from running again. A zombie
                    // human with survivors still alive gets false, and every other case gets true.
                    if (endGameTimer >= 60)
                    {
                        gameState = GameState.GameEnd;
                        if (isZombie && players.Count > 0)
                        {
                            GameUI.instance.EndGame(player.GetComponent<PlayerParams>(), false);
                        }
                        else
                        {
                            GameUI.instance.EndGame(player.GetComponent<PlayerParams>(), true);
                        }
                    }
                }
            }

            // The stage delay builds up only while the zone is idle; once it reaches moveZonetime,
            // e.g. 30 s, it resets and the zone moves at that stage's speed.
            if (currentZone < zoneTimes.Count)
            {
                if (zoneMoveTimer >= zoneTimes[currentZone].moveZonetime)
                {
                    GameUI.instance.gameTimeText.text = "-";
                    zoneMoveTimer = 0;
                    zoneController.zoneSpeed = zoneTimes[currentZone].zoneSpeed;
                    zoneController.movement = true;
                }
                else if (!zoneController.movement)
                {
                    zoneMoveTimer += Time.deltaTime;
                    var t = System.TimeSpan.FromSeconds(zoneTimes[currentZone].moveZonetime - zoneMoveTimer);
                    GameUI.instance.gameTimeText.text = t.Minutes + ":" + t.Seconds;
                }
            }
        }
    }

    void StartGame()
    {
        gameState = GameState.InGame;
        NewZone();
    }

    private void NewZone()
    {
        zoneController.NextZone();
    }

    /// <summary>
    /// Places a new zombie AI at a random point inside the current target zone, with the given
    /// rotation and skin, and adds it to the zombie side.
    /// </summary>
    public void SpawnZombie(Vector3 pos, Quaternion rotation, int skinID)
    {
        var z = Instantiate(aiZombie, ZoneController.instance.RandomPosInZone(), rotation);
        z.GetComponent<PlayerSkin>().SetSkin(skinID);
        zombies.Add(z);
        GameUI.instance.UpdateUI();
    }

    public void UseMedkit()
    {
        player.GetComponent<PlayerIvent>().UsingMedkit();
    }

    public void SetZombieGame()
    {
        // The zombie avatar takes over the survivor's position; the current avatar moves from
        // players to zombies before it is deactivated, and the camera is retargeted.
        zombiePlayer.transform.position = player.transform.position;
        zombies.Add(player);
        players.Remove(player);
        player.SetActive(false);
        zombiePlayer.SetActive(true);
        player = zombiePlayer;
        isZombie = true;
        CameraFolow.cameraFolow.player = player;
        Notification.Show("You are now a zombie!\nKill everyone", Color.red);
    }
}
