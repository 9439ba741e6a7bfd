/*
 * Static helpers that give a GameObject a RectTransform pivoted and anchored at its parent's
 * top-left corner, then later resize, move or reparent it. Resize and move look the RectTransform
 * up, so they need one added first.
 */
namespace GameUI.TextEngine
{
    public class JGameObjectHelper
    {
        public static UnityEngine.RectTransform AddTopLeftRectTransform(UnityEngine.GameObject go, UnityEngine.Vector2 position, UnityEngine.Vector2 size)
        {
            var rectTransform = go.AddComponent<UnityEngine.RectTransform>();
            // A (0,1) pivot with both anchors at (0,1) makes anchoredPosition the offset of this
            // object's top-left corner from the parent's top-left corner.
            rectTransform.pivot = new UnityEngine.Vector2(0, 1);
            rectTransform.anchorMin = new UnityEngine.Vector2(0, 1);
            rectTransform.anchorMax = new UnityEngine.Vector2(0, 1);
            rectTransform.sizeDelta = size;
            rectTransform.anchoredPosition = position;
            return rectTransform;
        }

        public static void ResizeRectTransform(UnityEngine.GameObject go, UnityEngine.Vector2 size)
        {
            var rectTransform = go.GetComponent<UnityEngine.RectTransform>();
            rectTransform.sizeDelta = size;
        }

        public static void MoveRectTransform(UnityEngine.GameObject go, UnityEngine.Vector2 position)
        {
            var rectTransform = go.GetComponent<UnityEngine.RectTransform>();
            rectTransform.anchoredPosition = position;
        }

        public static void AddToParent(UnityEngine.GameObject child, UnityEngine.GameObject parent)
        {
            // The one-argument SetParent keeps the world position, so the anchoredPosition set
            // afterwards is what actually places the child.
            child.transform.SetParent(parent.transform);
        }
    }
}
