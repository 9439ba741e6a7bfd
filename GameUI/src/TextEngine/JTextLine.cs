/*
 * Builds one horizontal line of fragments inside its own GameObject, anchored at the parent's
 * top-left. Each CreateFragment call asks an element for a fragment no wider than the width left,
 * places it at the current right edge, grows Width by its width and Height to the tallest
 * fragment, then resizes the line object to match. Graphic elements wider than the whole line are
 * aborted and skipped.
 */
using UnityEngine;

namespace GameUI.TextEngine
{
    public class JTextLine
    {
        /// <summary>
        /// Shared counter giving every line object a distinct name.
        /// </summary>
        private static int _index;

        private float _lineWidth;

        public UnityEngine.GameObject GameObject { get; private set; }

        public JTextBlock TextBlock { get; private set; }

        public JTextLine(JTextBlock textBlock, float lineWidth)
        {
            TextBlock = textBlock;
            _lineWidth = lineWidth;
            CreateGameObject();
        }

        private void CreateGameObject()
        {
            GameObject = new UnityEngine.GameObject(GetGameObjectName());
            JGameObjectHelper.AddTopLeftRectTransform(GameObject, UnityEngine.Vector2.zero, UnityEngine.Vector2.zero);
        }

        private string GetGameObjectName()
        {
            return string.Format("textLine_{0}", _index++);
        }

        /// <summary>
        /// Returns null for a null element, an oversized graphic, or an element that yields
        /// nothing; only real fragments change Width and Height. Fragments 40 and 60 wide on a 120
        /// line leave 20 for the next call.
        /// </summary>
        public UnityEngine.GameObject CreateFragment(JContentElement element)
        {
            if (element == null)
            {
                return null;
            }
            if (element is JGraphicElement)
            {
                var graphic = element as JGraphicElement;
                if (graphic.CheckIsOutOfLineWidth(_lineWidth))
                {
                    graphic.Abort();
                    UnityEngine.Debug.LogWarning("Graphic Element width should smaller than line max width !!!");
                    return null;
                }
            }
            var fragment = element.GetFragment(GameObject, GetAvailableWidth());
            if (fragment != null)
            {
                var rectTransform = fragment.GetComponent<UnityEngine.RectTransform>();
                // Only x is replaced by the running width; the fragment's own y is kept.
                rectTransform.anchoredPosition = new UnityEngine.Vector2(Width, rectTransform.anchoredPosition.y);
                Width += rectTransform.sizeDelta.x;
                if (rectTransform.sizeDelta.y > Height)
                {
                    Height = rectTransform.sizeDelta.y;
                }
                UpdateSize(Width, Height);
            }
            return fragment;
        }

        private float GetAvailableWidth()
        {
            return _lineWidth - Width;
        }

        private void UpdateSize(float w, float h)
        {
            JGameObjectHelper.ResizeRectTransform(GameObject,
                                                  new UnityEngine.Vector2(w, h));
        }

        public virtual float Width { get; private set; }

        public virtual float Height { get; private set; }

        /// <summary>
        /// Reads and writes the offset of the line's top-left corner from its parent's top-left
        /// corner.
        /// </summary>
        public UnityEngine.Vector2 Position
        {
            get
            {
                var rectTransform = GameObject.GetComponent<UnityEngine.RectTransform>();
                return rectTransform.anchoredPosition;
            }
            set
            {
                var rectTransform = GameObject.GetComponent<UnityEngine.RectTransform>();
                rectTransform.anchoredPosition = value;
            }
        }
    }
}
