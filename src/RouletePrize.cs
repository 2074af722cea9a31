/*
 * Shows the result of a roulette spin in a panel. ShowPrize hides every preview, turns on the one
 * that matches the prize type, sets the caption, then fades the panel in. Collect fades it out
 * again. Both depend on the FadeGroup that Awake finds on the same object, so neither may run
 * before Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RouletePrize : MonoBehaviour
{
    public Image skinPreview;
    public Text prizeDescription;
    public List<GameObject> coinsPreview;
    public GameObject diamondPreview;

    private FadeGroup fadeGroup;
    private void Awake()
    {
        fadeGroup = GetComponent <FadeGroup> ();
    }


    public void ShowPrize(RouleteItem.RouleteItemType type, int reward, Sprite previewSprite)
    {
        // Every preview is reset first, so an image left over from an earlier prize never stays
        // visible next to the new one.
        skinPreview.gameObject.SetActive(false);
        foreach (GameObject g in coinsPreview)
        {
            g.SetActive(false);
        }
 
        diamondPreview.SetActive(false);

        switch (type)
        {
            case RouleteItem.RouleteItemType.Coins:
                // Only 50 and 100 (coinsPreview[0]) and 1000 (coinsPreview[1]) have an image. Any
                // other amount shows the caption with no coin picture.
                if (reward == 50)
                {
                    coinsPreview[0].SetActive(true);
                }
                if (reward == 100)
                {
                    coinsPreview[0].SetActive(true);
                }
                if (reward == 1000)
                {
                    coinsPreview[1].SetActive(true);
                }
                    
                // For example, a reward of 100 gives the caption "100 COINS".
                prizeDescription.text = reward + " COINS";
                break;
            case RouleteItem.RouleteItemType.Diamond:
                diamondPreview.SetActive(true);
                prizeDescription.text = reward + " DIAMOND";
                break;
            case RouleteItem.RouleteItemType.Skin:
                // For a skin, reward is ignored and previewSprite is shown instead.
                skinPreview.sprite = previewSprite;
                skinPreview.gameObject.SetActive(true);
                prizeDescription.text = "SKIN";
                break;
        }

        fadeGroup.UnFade(0.1f);
    }

    public void Collect()
    {
        fadeGroup.Fade(0.1f);
    }
}
