// Stand-in for the garlavio.ad ad package (AdsMaster with its AdMob ad units): ads are not shown,
// only logged.
using UnityEngine;

namespace garlavio.ad
{
    public enum BannerSize
    {
        Smart
    }

    public class BannerAdUnit
    {
        public string key;

        public BannerAdUnit(string key)
        {
            this.key = key;
        }
    }

    public class InterstitialAdUnit
    {
        public string key;

        public InterstitialAdUnit(string key)
        {
            this.key = key;
        }
    }

    public static class AdsMaster
    {
        public static void ShowBanner(BannerAdUnit unit)
        {
            Debug.Log("Ad: banner shown");
        }

        public static void ShowInterstitial(InterstitialAdUnit unit, System.Action onClosed)
        {
            Debug.Log("Ad: interstitial shown");
        }
    }
}
