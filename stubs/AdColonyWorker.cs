// Stand-in for the AdColony rewarded-video service (AdColonyWorker over the AdColony SDK): the ad is
// logged and reported watched at once.
using UnityEngine;

public class AdColonyWorker
{
    public static AdColonyWorker instance = new AdColonyWorker();

    public delegate void AdShowed();

    public void RequestGameAd(AdShowed onShowed)
    {
        Debug.Log("Ad: rewarded video watched");
        onShowed();
    }
}
