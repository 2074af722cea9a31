/*
 * Fills in and reveals the end-of-round panel and pays the round's rewards through PlayerPrefs.
 * Show does this once per instance: it picks the result text in Zombie mode, formats the play
 * time, builds roundCoins from a base of 2 plus a placement bonus and usually 5 per kill, saves
 * the total and sets quest flags. MultCoinsRequest hands MultCoins to the ad worker as a callback,
 * and MultCoins doubles the shown total and credits the earlier amount again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using garlavio.ad;

public class GameEndUI : MonoBehaviour {


    [Header("UI")]



    [SerializeField]
    private Text elemenatedText;
	
    [SerializeField]
    private Text playerRank;



    [SerializeField]
    private Text gameTime;


    [SerializeField]
    private Text kills;

    [SerializeField]
    private Text coins;

    [SerializeField]
    private GameObject xxButton;
    [SerializeField]
    private GameObject diamond;

    private FadeGroup fadeGroup;



    /// <summary>
    /// Set by the first Show call; later calls return at once, so one instance pays rewards only
    /// once.
    /// </summary>
    private bool isShown = false;
    private int roundCoins;
    void Awake () 
	{
		fadeGroup = GetComponent <FadeGroup>();
	}
	
	public void Show (PlayerParams param, bool winner)
	{
		if(isShown)
		{
			return;
		}
		        // An elite winner earns one diamond, saved immediately; everyone else has the
		        // diamond icon hidden.
		        if (winner && PlayerPrefs.GetInt("IsElite") == 1)
            {
                diamond.SetActive(true);
                int diamonds = PlayerPrefs.GetInt("Diamonds");
                PlayerPrefs.SetInt("Diamonds", diamonds + 1);
            }
            else
            {
                diamond.SetActive(false);
            }
		      // PlayerPrefs.GetInt returns 0 for a missing key, so the interstitial shows unless
		      // DisableADS was stored as nonzero.
		      if(PlayerPrefs.GetInt("DisableADS") == 0){
                AdsMaster.ShowInterstitial(null, null);
            }
		isShown = true;
		if (GameController.instance.gameMode == GameController.GameMode.Zombie) {
			if(!winner)
			{
				if(!GameController.instance.isZombie)
				{
					elemenatedText.text = "<Color=Red>Zombie</Color> kill you, loser!";
				}
				else
				{
					elemenatedText.text = "<Color=#FFE300FF>Players Win!</Color>";
				}
			}
			else
			{
				if(GameController.instance.isZombie)
				{
					elemenatedText.text = "<Color=#FFE300FF>Zombie Win!</Color>";
				}
				else
				{
					elemenatedText.text = "<Color=#FFE300FF>Players Win!</Color>";
				}
			}

			// Shows the remaining player count against a fixed 30.
			playerRank.text = "<Size=50>" + GameController.instance.players.Count + "</Size> <Color=#4f4f4f>/30</Color>";
			
		}
        // TimeSpan.Minutes drops whole hours; 65 seconds gives "1:05", the padding keeping two
        // second digits.
        System.TimeSpan t = System.TimeSpan.FromSeconds(param.gameTime);
        if (t.Seconds < 10)
        {
            gameTime.text = t.Minutes + ":0" + t.Seconds;
        }
        else
        {
            gameTime.text = t.Minutes + ":" + t.Seconds;
        }

        kills.text = param.kills + "";
        Debug.Log("Gamerank " + param.gameRank);
        roundCoins += 2;
        // A zombie player's bonus comes from how many players remain, e.g. 7 left adds 20; 1 left,
        // or more than 30, adds nothing.
        if (GameController.instance.isZombie)
        {
            int playersLeft = GameController.instance.players.Count;
            if (playersLeft <= 30 && playersLeft > 20)
            {
                roundCoins += 5;
            }

            if (playersLeft <= 20 && playersLeft > 10)
            {
                roundCoins += 10;
            }

            if (playersLeft <= 10 && playersLeft > 5)
            {
                roundCoins += 20;
            }

            if (playersLeft == 5)
            {
                roundCoins += 25;
            }

            if (playersLeft == 4)
            {
                roundCoins += 30;
            }

            if (playersLeft == 3)
            {
                roundCoins += 40;
            }

            if (playersLeft == 2)
            {
                roundCoins += 50;
            }

            if (playersLeft == 0)
            {
                roundCoins += 100;
            }
        }
        else
        {
            // Others are paid by finishing rank with the same tiers; rank 0 adds 100, rank 1 adds
            // nothing.
            if (param.gameRank <= 30 && param.gameRank > 20)
            {
                roundCoins += 5;
            }

            if (param.gameRank <= 20 && param.gameRank > 10)
            {
                roundCoins += 10;
            }

            if (param.gameRank <= 10 && param.gameRank > 5)
            {
                roundCoins += 20;
            }

            if (param.gameRank == 5)
            {
                roundCoins += 25;
            }

            if (param.gameRank == 4)
            {
                roundCoins += 30;
            }

            if (param.gameRank == 3)
            {
                roundCoins += 40;
            }

            if (param.gameRank == 2)
            {
                roundCoins += 50;
            }

            if (param.gameRank == 0)
            {
                roundCoins += 100;
            }

        }

        // Elite winners and all non-elite players get 5 coins per kill and the doubling button,
        // e.g. non-elite, rank 8, 3 kills: 2 + 20 + 15 = 37.
        if (PlayerPrefs.GetInt("IsElite") == 1 && winner)
        {
            roundCoins = roundCoins + param.kills * 5;
            xxButton.SetActive(true);
        }

        if (PlayerPrefs.GetInt("IsElite") == 0)
        {
            xxButton.SetActive(true);
            roundCoins = roundCoins + param.kills * 5;
        }




        coins.text = roundCoins + "";

        // VIP accounts save twice the amount, though the panel shows the undoubled roundCoins.
        if (PlayerPrefs.GetInt("VipAccount") == 1)
        {
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + roundCoins * 2);
        }
        else
        {
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + roundCoins);

        }

        fadeGroup.UnFade(0.02f);

        if (winner)
        {
            PlayerPrefs.SetInt("Quest2", 1);
        }

        if (winner && param.kills >= 3)
        {
            PlayerPrefs.SetInt("Quest3", 1);
        }


        
	}

    public void Back()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void Restart()
    {
        SceneManager.LoadScene("ZombieGame");
    }


    public void MultCoinsRequest()
    {
        // MultCoins is passed as the AdShowed callback for the ad worker to invoke.
        AdColonyWorker.instance.RequestGameAd(new AdColonyWorker.AdShowed(MultCoins));
    }

    public void MultCoins()
    {
        // After doubling, roundCoins / 2 is the earlier total, so 37 becomes 74 on screen and 37
        // more is saved; hiding the button blocks a second use.
        roundCoins = roundCoins * 2;
        coins.text = roundCoins + "";
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + roundCoins / 2);
        xxButton.SetActive(false);
    }
}
