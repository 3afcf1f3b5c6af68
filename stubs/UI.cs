// Stand-in of Unity's UI, events and TextMeshPro (namespaces UnityEngine.UI, UnityEngine.Events,
// TMPro): only the members that src/ calls. Host.cs draws them on the console.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        Sprite shape;
        Color tint = new Color(1, 1, 1, 1);

        public Sprite sprite
        {
            get { return shape; }
            // Setting sprite, like color and text here, counts a version that the console host
            // uses to reprint; Unity has no such counter.
            set { shape = value; version++; }
        }

        public Color color
        {
            get { return tint; }
            set { tint = value; version++; }
        }
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        string shownText;

        public string text
        {
            get { return shownText; }
            set { shownText = value; version++; }
        }
    }
}
