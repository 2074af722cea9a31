/*
 * Writes the match's counters into the HUD's texts when UpdateUI is called, and passes the end of
 * a match to GameEndUI. It also keeps the one pickup the human may take, shows the pickup button
 * while there is one, and on a press gives the pickup to the player's PlayerIvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    public static GameUI instance;

    public Text gameTimeText;

    [SerializeField]
    private Text playersText;
    [SerializeField]
    private Text zombiesText;
    [SerializeField]
    private Text healthText;
    [SerializeField]
    private Text killsText;
    [SerializeField]
    private Text medkitsText;
    [SerializeField]
    private Text ammoText;
    [SerializeField]
    private GameObject pickupButton;
    [SerializeField]
    private GameEndUI gameEndUI;

    private PickableObject pickupObject;

    private void Awake()
    {
        instance = this;
    }

    public void UpdateUI()
    {
        GameController game = GameController.instance;
        GameObject player = game.player;
        PlayerParams param = player.GetComponent<PlayerParams>();
        // Texts are filled from numbers by string concatenation, so 3 players print as "3".
        playersText.text = game.players.Count + "";

        // The zombie count is written only in Zombie mode; otherwise zombiesText keeps whatever it
        // last showed.
        if (game.gameMode == GameController.GameMode.Zombie)
        {
            zombiesText.text = game.zombies.Count + "";
        }

        healthText.text = param.health + "";
        killsText.text = param.kills + "";
        medkitsText.text = player.GetComponent<PlayerIvent>().healthKit + "";
        ammoText.text = player.GetComponent<PlayerWeapons>().selectedWeapon.ammo + "";
    }

    public void EndGame(PlayerParams param, bool winner)
    {
        gameEndUI.Show(param, winner);
    }

    /// <summary>
    /// Keeps the pickup the human stands on and offers it with the pickup button.
    /// </summary>
    public void SetPickupObject(PickableObject obj)
    {
        pickupObject = obj;
        pickupButton.SetActive(true);
    }

    public void RemovePickupObject()
    {
        pickupObject = null;
        pickupButton.SetActive(false);
    }

    public void Pickup()
    {
        if (pickupObject == null)
        {
            return;
        }

        // The object is handed over before it is destroyed, and RemovePickupObject then clears the
        // field and hides the button; with nothing kept, a press does nothing.
        GameController.instance.player.GetComponent<PlayerIvent>().PickupObject(pickupObject);
        Destroy(pickupObject.gameObject);
        RemovePickupObject();
    }
}
