/*
 * Fades a house roof out while the player is inside the trigger and back in on exit, so the
 * interior can be seen. Each fade changes alpha by 0.1 per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HouseObject : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer roof;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            // Stopping the running fade first keeps a show and a hide coroutine from writing the
            // roof colour on the same frames.
            StopAllCoroutines();
            StartCoroutine(IHideRoof());
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            StopAllCoroutines();
            StartCoroutine(IShowRoof());
        }
    }

    private IEnumerator IShowRoof()
    {
        for (float i = 0; i < 1; i += 0.1f)
        {
            roof.color = new Color(1, 1, 1, i);
            yield return null;
        }

        // Float steps of 0.1 can stop just short of 1, so the end colour is set exactly.
        roof.color = Color.white;
    }

    private IEnumerator IHideRoof()
    {
        for (float i = 1; i > 0; i -= 0.1f)
        {
            roof.color = new Color(1, 1, 1, i);
            yield return null;
        }

        roof.color = new Color(1, 1, 1, 0);
    }
}
