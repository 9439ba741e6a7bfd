/*
 * Extends Unity's canvas raycast filter with a settable Raycast toggle.
 */
using UnityEngine;

namespace GameUI.Components
{
    public interface IJRaycastable : ICanvasRaycastFilter
    {
        bool Raycast { get; set; }
    }
}
