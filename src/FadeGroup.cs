/*
 * Fades a CanvasGroup in or out by stepping its alpha once per physics step in a coroutine. Each
 * public call first stops any running fade, so only one fade runs at a time. Fade-in blocks
 * raycasts from its first step but makes the group interactable only at the end, and fade-out does
 * the reverse.
 */
using System.Collections;
using UnityEngine;

public class FadeGroup : MonoBehaviour
{
    private CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void UnFade(float speed = 0.02f)
    {
        StopAllCoroutines();
        StartCoroutine(IUnFade(speed));
    }

    public void Fade(float speed = 0.02f)
    {
        StopAllCoroutines();
        StartCoroutine(IFade(speed));
    }

    IEnumerator IUnFade(float speed)
    {
        canvasGroup.blocksRaycasts = true;
        // speed must be positive or the loop never finishes; the default 0.02 gives about 50 steps
        // before alpha is set to exactly 1.
        for (var i = 0f; i < 1f; i += speed)
        {
            canvasGroup.alpha = i;
            yield return new WaitForFixedUpdate();
        }

        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
    }

    IEnumerator IFade(float speed)
    {
        canvasGroup.interactable = false;
        for (var i = 1f; i > 0f; i -= speed)
        {
            canvasGroup.alpha = i;
            yield return new WaitForFixedUpdate();
        }

        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }
}
