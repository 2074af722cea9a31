/*
 * Destructible tree: it takes a random sprite on Awake and fades to 40 percent alpha while the
 * player is inside its trigger, so whatever is behind it can be seen. It fades back to opaque when
 * the player leaves. Damage and destruction come from WorldObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WoodObject : WorldObject
{
    [SerializeField]
    private Sprite[] woodSprites;

    private SpriteRenderer render;

    private Collider2D[] colliders;

    private void Awake()
    {
        render = GetComponent<SpriteRenderer>();
        // Random.Range with ints excludes the length, so every sprite index can come up.
        render.sprite = woodSprites[Random.Range(0, woodSprites.Length)];
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            // Stopping the other fade keeps two coroutines from writing the colour at once.
            StopAllCoroutines();
            StartCoroutine(IHideWood());
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            StopAllCoroutines();
            StartCoroutine(IShowWood());
        }
    }

    private IEnumerator IShowWood()
    {
        for (float i = 0.4f; i < 1; i += 0.1f)
        {
            render.color = new Color(1, 1, 1, i);
            yield return null;
        }

        render.color = Color.white;
    }

    private IEnumerator IHideWood()
    {
        // The step goes from 1 down toward 0.4 by 0.1 per frame. Float error can stop it one step
        // early, so the final alpha is set exactly.
        for (float i = 1; i > 0.4f; i -= 0.1f)
        {
            render.color = new Color(1, 1, 1, i);
            yield return null;
        }

        render.color = new Color(1, 1, 1, 0.4f);
    }


}
