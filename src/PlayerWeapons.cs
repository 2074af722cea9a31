/*
 * Keeps active only the child Weapons, inactive ones found too, whose objectType matches the
 * chosen type. For the human, it fires the selected weapon and refreshes the UI on each frame that
 * the aiming joystick is held.
 */
using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{
    public Weapon selectedWeapon;

    private Weapon[] weapons;

    private void Awake()
    {
        weapons = GetComponentsInChildren<Weapon>(true);
        ChangeWeapon(PlayerIvent.ObjectType.Hand);
    }

    private void Update()
    {
        GameController game = GameController.instance;

        // Only the human fires here; PlayerAI fires the bots' weapons.
        if (gameObject == game.player && game.gameState == GameController.GameState.InGame && game.aimingJoy.used)
        {
            selectedWeapon.Shoot();
            GameUI.instance.UpdateUI();
        }
    }

    public void ChangeWeapon(PlayerIvent.ObjectType type)
    {
        foreach (Weapon weapon in weapons)
        {
            // With no match, all weapons are hidden and selectedWeapon keeps its old value.
            weapon.gameObject.SetActive(weapon.objectType == type);

            if (weapon.objectType == type)
            {
                selectedWeapon = weapon;
            }
        }
    }
}
