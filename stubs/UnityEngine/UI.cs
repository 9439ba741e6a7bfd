// Stand-in for the Unity engine's UI and event system: the controls the client builds and reads,
// holding their values; a click is Button.onClick.Invoke().
using System;

namespace UnityEngine
{
    /// <summary>
    /// Controls are plain fields that the client sets and reads, and Button keeps its listeners in
    /// one delegate.
    /// </summary>
    public class Canvas : MonoBehaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public Material material;
    }

    public class Text : Graphic
    {
        public string text;
        public TextAnchor alignment;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float lineSpacing;
        public bool supportRichText;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action _listeners;

            public void AddListener(Action call) { _listeners += call; }
            public void RemoveListener(Action call) { _listeners -= call; }

            public void Invoke()
            {
                if (_listeners != null)
                {
                    _listeners();
                }
            }
        }
    }

    public class InputField : MonoBehaviour, EventSystems.ISelectHandler
    {
        public string text = string.Empty;

        public bool isFocused { get; private set; }

        /// <summary>
        /// Selecting the field brings up the built-in keyboard.
        /// </summary>
        public virtual void OnSelect(EventSystems.BaseEventData eventData)
        {
            ActivateInputField();
        }

        public void ActivateInputField()
        {
            // Only sets the flag, and no keyboard opens, unlike Unity on touch devices.
            isFocused = true;
        }
    }
}
