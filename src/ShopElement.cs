/*
 * Runs a rewarded ad and, in its callback, adds 30 to the saved "Coins" balance.
 */
using UnityEngine;

public class ShopElement : MonoBehaviour
{

    public void WatchVideo()
    {
        AdColonyWorker.instance.RequestGameAd(MultCoins);
    }
   
    public void MultCoins()
    {
        var coins = PlayerPrefs.GetInt("Coins");
        PlayerPrefs.SetInt("Coins", coins + 30);
    }
}
