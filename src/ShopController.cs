/*
 * Runs the shop screen. It switches between the skins and coins tabs and keeps the selected skin
 * saved under the "SkinID" PlayerPrefs key. Whenever the selection changes, each SkinElement is
 * told whether it is the selected one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopController : MonoBehaviour {
    [SerializeField]
    List<SkinElement> skinsElements = new List<SkinElement>();

    [SerializeField]
    FadeGroup skins;
    [SerializeField]
    FadeGroup coins;

    [SerializeField]
    Text skinsButton;

    [SerializeField]
    Text coinsButton;

    /// <summary>
    /// Taken in Awake from the starting colours of the two tab labels, so the scene must begin with
    /// the skins tab looking active.
    /// </summary>
    Color activeColor;
    Color disableColor;

    public void UpdateUI()
    {
        for (int i = 0; i < skinsElements.Count; i++)
        {
            var element = skinsElements[i];
            // Skin ids start at 1 but the list starts at 0, so id 3 marks skinsElements[2]. An id
            // of 0 marks no element.
            if (selectedSkinId - 1 == i)
            {
                element.isSelected = true;
            }
            else
            {
                element.isSelected = false;
            }
            element.UpdateUI();
        }
    }

    /// <summary>
    /// Set by the last ShopController to run Awake.
    /// </summary>
    public static ShopController instance;


    public int selectedSkinId;
    void Awake()
    {
        instance = this;
      // If nothing has been saved yet, GetInt returns 0, so no skin shows as selected.
      selectedSkinId =  PlayerPrefs.GetInt("SkinID");

        activeColor = skinsButton.color;
        disableColor = coinsButton.color;
        UpdateUI();
    }




    public void OpenSkins()
    {
        skinsButton.color = activeColor;
        coinsButton.color = disableColor;
        coins.Fade(0.1f);
        skins.UnFade(0.1f);
    }

    public void OpenCoins()
    {
        skinsButton.color = disableColor;
        coinsButton.color = activeColor;

        coins.UnFade(0.1f);
        skins.Fade(0.1f);
    }
		

    public void SelectSkin(int id)
    {
        selectedSkinId = id;
        // The selection is saved at once, so it carries over to the next Awake.
        PlayerPrefs.SetInt("SkinID", id);
        UpdateUI();
    }
}
