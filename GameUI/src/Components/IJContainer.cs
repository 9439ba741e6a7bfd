/*
 * Declares child lookup by path, component access and adding, state-changeable children, and
 * visibility.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameUI.Components
{
    public interface IJContainer
    {
        GameObject GetChild(string childPath);
        Component GetChildComponent(System.Type type, string childPath);
        Component AddChildComponent(System.Type type, string childPath);
        List<IJStateChangeable> GetStateChangeableChildren();
        bool Visible { get; set; }
    }
}
