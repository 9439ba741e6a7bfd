/*
 * Declares a component exposing a readable and writable string State.
 */
using UnityEngine;

namespace GameUI.Components
{
    public interface IJStateChangeable
    {
        string State { get; set; }
    }
}
