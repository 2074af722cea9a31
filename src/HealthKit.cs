/*
 * Health pickup: a Player with a PlayerIvent entering the trigger gets one more stored health kit
 * and a UI refresh. The pickup then runs the same disable, animate and destroy sequence as the
 * ammo kit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthKit : MonoBehaviour
{
    private Animator anim;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerIvent playerIvent = collision.GetComponent<PlayerIvent>();

            if (playerIvent != null)
            {
                playerIvent.healthKit++;
                playerIvent.UpdateUI();

                StartCoroutine(IDestroy());
            }
        }
    }

    private IEnumerator IDestroy()
    {
        // The collider goes off before the animation so the count can rise only once per kit.
        GetComponent<Collider2D>().enabled = false;
        anim.Play("DestroyObject");

        yield return new WaitForSeconds(0.5f);

        Destroy(gameObject);
    }
}
