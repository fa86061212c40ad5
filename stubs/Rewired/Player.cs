// Stand-in for Rewired (Guavaman's input plug-in): the Player whose buttons and axes the game reads,
// with input-event delegates, written from the game's callers. See ReInput.cs for the hooks.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public class Player
    {
        public sealed class ControllerHelper
        {
            public sealed class MapHelper
            {
                internal MapHelper()
                {
                }

                /// <summary>No device, so no maps.</summary>
                public IEnumerable<ControllerMap> GetAllMaps()
                {
                    return new ControllerMap[0];
                }

                /// <summary>No device, so no element is bound to any action.</summary>
                public ActionElementMap GetFirstElementMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
                {
                    return null;
                }

                /// <summary>Accepted; there are no maps to switch.</summary>
                public void SetMapsEnabled(bool state, string categoryName)
                {
                }
            }

            internal ControllerHelper()
            {
            }

            public MapHelper maps { get; } = new MapHelper();
        }

        private struct Listener
        {
            public Action<InputActionEventData> callback;
            public InputActionEventType eventType;
            public string key;
        }

        private readonly List<Listener> listeners = new List<Listener>();

        internal Player()
        {
        }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButtonDown(string actionName)
        {
            return ReInput.pressed.Contains(ReInput.Key(actionName));
        }

        public bool GetButtonDown(int actionId)
        {
            string name = ReInput.NameOf(actionId);
            return name != null && GetButtonDown(name);
        }

        public bool GetButtonUp(string actionName)
        {
            return ReInput.released.Contains(ReInput.Key(actionName));
        }

        /// <summary>No device, so every axis is at rest.</summary>
        public float GetAxis(string actionName)
        {
            return 0f;
        }

        public float GetAxisRaw(string actionName)
        {
            return GetAxis(actionName);
        }

        /// <summary>
        /// Seconds the button has been held. A pressed action is held for its press frame only,
        /// which counts as 0 s.
        /// </summary>
        public float GetButtonTimePressed(string actionName)
        {
            return 0f;
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            listeners.Add(new Listener { callback = callback, eventType = eventType, key = ReInput.Key(actionName) });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            listeners.RemoveAll(l => l.callback == callback);
        }

        internal void Fire(string key, InputActionEventType eventType)
        {
            foreach (Listener listener in listeners.ToArray())
            {
                // A delegate removed by an earlier one in this round no longer fires.
                if (listener.key == key && listener.eventType == eventType && listeners.Contains(listener))
                    listener.callback(default(InputActionEventData));
            }
        }
    }
}
