/*
 * Item on the ground that registers itself with GameUI as the current pickup while the player
 * stands in its trigger, and unregisters on exit. Its Rigidbody2D is removed after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickableObject : MonoBehaviour
{
    public PlayerIvent.ObjectType objectType;

    private void Awake()
    {
        Invoke("DisablePhysics", 3);
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            GameUI.instance.RemovePickupObject();
        }
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Called on every physics step while the player stays inside, so whichever pickup
            // reported last is the one GameUI holds.
            GameUI.instance.SetPickupObject(this);
        }

    }

    public void DisablePhysics()
    {
        Destroy(GetComponent<Rigidbody2D>());
    }
}
