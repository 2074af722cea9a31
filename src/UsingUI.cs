using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UsingUI : MonoBehaviour
{
    public static UsingUI instance;

    [SerializeField]
    private Text text;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the name and the whole seconds left, e.g. "MedKit 5", and clears when they run out.
    /// </summary>
    public void Show(string name, float seconds)
    {
        StopAllCoroutines();
        StartCoroutine(IShow(name, seconds));
    }

    private IEnumerator IShow(string name, float seconds)
    {
        for (float left = seconds; left > 0f; left -= 1f)
        {
            text.text = name + " " + left;
            yield return new WaitForSeconds(1f);
        }

        text.text = string.Empty;
    }
}
