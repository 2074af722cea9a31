using UnityEngine;

public class PlayerSkin : MonoBehaviour
{
    public int id;

    // skins[i] is skin id i + 1; id 0 keeps the default sprite.
    [SerializeField]
    private Sprite[] skins;

    private void Start()
    {
        if (CompareTag("Player"))
        {
            SetSkin(PlayerPrefs.GetInt("SkinID"));
        }
    }

    public void SetSkin(int id)
    {
        this.id = id;

        if (id >= 1 && id <= skins.Length)
        {
            GetComponent<SpriteRenderer>().sprite = skins[id - 1];
        }
    }
}
