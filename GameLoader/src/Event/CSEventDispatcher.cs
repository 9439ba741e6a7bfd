/*
 * Keeps one combined delegate for each event name and calls it with the payload. Adding combines a
 * listener into the stored delegate, removing takes it out, and triggering casts the stored
 * delegate to Action<T>, so only listeners of that exact payload type can run.
 */
using System;
using System.Collections.Generic;

namespace GameLoader.Event
{
    /// <summary>
    /// Listeners by event name; an event reaches the listeners added with its payload type.
    /// </summary>
    public class CSEventDispatcher
    {
        public static CSEventDispatcher instance = new CSEventDispatcher();

        private Dictionary<string, Delegate> _listeners = new Dictionary<string, Delegate>();

        public void AddEventListener<T>(string eventName, Action<T> listener)
        {
            Delegate listeners;
            _listeners.TryGetValue(eventName, out listeners);
            // For a new name TryGetValue leaves null, and Combine(null, listener) gives the
            // listener alone; adding another payload type under an existing name throws, since
            // Combine needs matching delegate types.
            _listeners[eventName] = Delegate.Combine(listeners, listener);
        }

        public void RemoveEventListener<T>(string eventName, Action<T> listener)
        {
            Delegate listeners;
            if (_listeners.TryGetValue(eventName, out listeners))
            {
                // Removing the last listener stores null, which TriggerEvent treats as having no
                // listeners.
                _listeners[eventName] = Delegate.Remove(listeners, listener);
            }
        }

        public void TriggerEvent<T>(string eventName, T arg)
        {
            Delegate listeners;
            _listeners.TryGetValue(eventName, out listeners);
            // A mismatched payload type gives null here, so the event is dropped without error:
            // triggering an int where string listeners are stored calls nobody.
            var action = listeners as Action<T>;
            if (action != null)
            {
                action(arg);
            }
        }
    }
}
