/*
 * Writes a message and its colour into the Text of the most recently awoken Notification, so Show
 * needs one awake beforehand.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    private static Notification instance;

    [SerializeField]
    private Text text;

    private void Awake()
    {
        instance = this;
    }

    public static void Show(string message, Color color)
    {
        instance.text.text = message;
        instance.text.color = color;
    }
}
