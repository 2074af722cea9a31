// Stands in for Unity's engine: the UI components of UnityEngine.UI (Text, Image, Button). Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text = "";
    public Color color = Color.white;
}

public class Image : Behaviour
{
    public Color color = Color.white;
    public Sprite sprite;
}

public class Button : Behaviour
{
    public bool interactable = true;
    public ButtonClickedEvent onClick = new ButtonClickedEvent();

    /// <summary>
    /// The listeners added at run time (a copy of the button starts with none).
    /// </summary>
    [Serializable]
    public class ButtonClickedEvent
    {
        List<Action> calls = new List<Action>();

        public void AddListener(Action call) => calls.Add(call);

        public void Invoke()
        {
            foreach (Action call in calls.ToArray())
            {
                call();
            }
        }
    }
}
