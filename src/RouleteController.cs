/*
 * Prize wheel. RouleteController keeps a static instance and a list of RouleteItem slots, and
 * gives out prizes in a fixed order: the slot index is stored in "RouteleID" and advances after
 * each spin. A spin uses up the available case, plays the slot's animation and waits four seconds.
 * It then pays coins, diamonds or a skin into PlayerPrefs, shows the prize and refreshes the shop.
 * Spins start from a paid purchase, an ad callback or the context menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RouleteItem : MonoBehaviour
{
    public enum RouleteItemType
    {
        Coins,
        Diamond,
        Skin
    }

    public RouleteItemType type;
    [SerializeField]
    public int revard;
    public Sprite sprite;

    public void SetType()
    {
        if (type == RouleteItemType.Skin)
        {
            // Skin slots take a random child of the skins container and copy its sprite, and its
            // id becomes revard.
            SkinElement skin = RouleteController.instance.GetRandomSkin();

            sprite = skin.skinSprite.sprite;
            revard = skin.id;
        }
    }
}

public class RouleteController : MonoBehaviour
{
    [SerializeField]
    private GameObject roulete;

    [SerializeField]
    private GameObject checkObject;

    [SerializeField]
    private GameObject skins;

    [SerializeField]
    private GameObject spinButton;

    [SerializeField]
    private FadeGroup altButtons;

    public static RouleteController instance;

    private Animator anim;

    [SerializeField]
    private List<RouleteItem> items = new List<RouleteItem>();

    [SerializeField]
    private RouletePrize rouletePrize;

    private int coint = 8;

    private void Awake()
    {
        // The instance must be assigned before UpdateItems, because RouleteItem.SetType reads it
        // back.
        instance = this;
        anim = GetComponent<Animator>();

        UpdateItems();
    }

    public void UpdateItems()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].SetType();
        }
    }

    [ContextMenu("Test")]
    public void StartRoulete()
    {
        // Restarting stops a spin in progress. Rewards are paid only at the end, so the cancelled
        // spin pays nothing.
        StopAllCoroutines();
        StartCoroutine(IRoulete());
    }

    private IEnumerator IRoulete()
    {
        altButtons.Fade(0.1f);
        // Setting "Cases" to 0 uses up the case, and Update then keeps the spin button hidden.
        PlayerPrefs.SetInt("Cases", 0);

        int id = PlayerPrefs.GetInt("RouteleID");

        var prize = items[id];

        // Slot ids are zero-based while animation names start at 1. For example, id 2 plays
        // "Item3".
        anim.Play("Item" + (id + 1));

        spinButton.SetActive(false);

        yield return new WaitForSeconds(4f);

        Debug.Log(prize.type + " revard: " + prize.revard);

        if (prize.type == RouleteItem.RouleteItemType.Coins)
        {
            int val = PlayerPrefs.GetInt("Coins");
            PlayerPrefs.SetInt("Coins", val + prize.revard);
        }

        if(prize.type == RouleteItem.RouleteItemType.Diamond)
        {
            int val = PlayerPrefs.GetInt("Diamonds");
            PlayerPrefs.SetInt("Diamonds", val + prize.revard);
        }

        if(prize.type == RouleteItem.RouleteItemType.Skin)
        {
            // A skin is granted by setting "Skin" + its id to 1. Owning it already leaves the flag
            // the same.
            PlayerPrefs.SetInt("Skin" + prize.revard, 1);
        }

        if(prize.sprite != null)
            rouletePrize.ShowPrize(prize.type, prize.revard, prize.sprite);
        else
            rouletePrize.ShowPrize(prize.type, prize.revard, null);

        PlayerPrefs.SetInt("RouteleID", id + 1);

        // The index runs 0 to 7. After slot 7, 8 > 7 wraps it back to 0, so items needs at least
        // eight entries.
        if (id + 1 > 7)
            PlayerPrefs.SetInt("RouteleID", 0);

        ShopController.instance.UpdateUI();

        altButtons.UnFade(0.1f);
    }

    void Update()
    {
        // Runs every frame, so any change to "Cases" shows or hides the spin button on the next
        // frame.
        if(PlayerPrefs.GetInt("Cases") > 0)
        {
            spinButton.SetActive(true);
        }
        else
        {
            spinButton.SetActive(false);
        }
    }

    public SkinElement GetRandomSkin()
	{
        // Random.Range with ints excludes the upper bound, so any child index from 0 to childCount
        // - 1 can be picked.
        return skins.transform.GetChild(Random.Range(0, skins.transform.childCount)).GetComponent<SkinElement>();
	}

    public void BuyRoulete()
    {
        int val = PlayerPrefs.GetInt("Coins");

        // With fewer than 100 coins nothing happens and no feedback is given.
        if (val >= 100)
        {
            PlayerPrefs.SetInt("Coins", val - 100);
            StartRoulete();
        }
    }

    public void FreeSpin()
    {
        // StartFreeSpin is handed to AdColonyWorker as a callback, so the spin starts only when
        // that worker calls it.
        AdColonyWorker.instance.RequestGameAd(StartFreeSpin);
    }

    public void StartFreeSpin()
    {
        StartRoulete();
    }
}
