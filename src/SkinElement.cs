/*
 * One shop tile for a skin id: the button works only when the skin is owned, owned skins are
 * tinted white rather than grey, and a press hands the id to ShopController.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinElement : MonoBehaviour
{
    public int id;
    public Image skinSprite;
    public bool isSelected;

    [SerializeField]
    private GameObject selected;
    [SerializeField]
    private Button selectButton;

    private void Awake()
    {
        selectButton.onClick.AddListener(Select);
    }

    /// <summary>
    /// A skin is owned once the roulette has set PlayerPrefs "Skin" + id to 1.
    /// </summary>
    public void UpdateUI()
    {
        bool owned = PlayerPrefs.GetInt("Skin" + id) == 1;
        selectButton.interactable = owned;
        selected.SetActive(isSelected);
        skinSprite.color = owned ? Color.white : Color.gray;
    }

    public void Select()
    {
        // Select is public, so ownership is checked again for calls that do not come through the
        // button.
        if (PlayerPrefs.GetInt("Skin" + id) == 1)
        {
            ShopController.instance.SelectSkin(id);
        }
    }
}
