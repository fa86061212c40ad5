// Stand-in for Rewired (Guavaman's input plug-in, namespace Rewired): a plain input layer with no
// devices, written from the game's callers. Actions are known by name (and by the int ids of the
// game's RewiredConsts.Action, see DefineActions); the start and tests press them with
// PressAction. Axes always read 0. Controller events never fire (no device is ever connected).
//
// Hooks: ReInput.DefineActions(typeof(RewiredConsts.Action)) reads the class's `public const int`
// fields (field name = action name, value = id). ReInput.PressAction(name): GetButtonDown is true
// and ButtonJustPressed delegates fire (in EngineLoop.BeforeUpdate) during the next frame, then
// GetButtonUp is true and ButtonJustReleased delegates fire the frame after. ReInput.SetLastActiveController(type):
// the device GetLastActiveController reports (a gamepad or the mouse). One-frame states are cleared in
// EngineLoop.EndOfFrame. Action names compare ignoring case, spaces, '-' and '_' so "D-up" finds a
// constant named D_up.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public enum UpdateLoopType
    {
        Update
    }

    public enum InputActionEventType
    {
        ButtonJustPressed,
        ButtonJustReleased
    }

    public class Controller
    {
        internal Controller(ControllerType type)
        {
            this.type = type;
        }

        public ControllerType type { get; }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
    }

    public class InputAction
    {
        internal InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public struct InputActionEventData
    {
    }

    public class ActionElementMap
    {
        public string elementIdentifierName { get; }
        public int actionId { get; }
        public bool enabled { get; set; }
    }

    public class ControllerMap
    {
        public IList<ActionElementMap> AllMaps { get; } = new List<ActionElementMap>();
    }

    /// <summary>Marks an int field that holds an action id of the given constants class.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdPropertyAttribute : Attribute
    {
        public ActionIdPropertyAttribute(Type type)
        {
        }
    }

    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            public Player GetPlayer(int playerId)
            {
                Hook();
                return player;
            }
        }

        public sealed class MappingHelper
        {
            internal MappingHelper()
            {
            }

            /// <summary>The action with this id, or null when DefineActions did not name it.</summary>
            public InputAction GetAction(int actionId)
            {
                string name;
                return namesById.TryGetValue(actionId, out name) ? new InputAction(name) : null;
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            /// <summary>null until an action is pressed (the keyboard) or SetLastActiveController names a device.</summary>
            public Controller GetLastActiveController()
            {
                return lastActive;
            }
        }

        private static readonly Player player = new Player();
        private static readonly Dictionary<int, string> namesById = new Dictionary<int, string>();
        private static readonly HashSet<string> pendingPresses = new HashSet<string>();
        private static Controller lastActive;

        internal static readonly HashSet<string> pressed = new HashSet<string>();
        internal static readonly HashSet<string> released = new HashSet<string>();

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public static bool isReady
        {
            get { return true; }
        }

        // No device ever connects or disconnects: subscribers are accepted and never called.
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent
        {
            add { }
            remove { }
        }

        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent
        {
            add { }
            remove { }
        }

        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent
        {
            add { }
            remove { }
        }

        /// <summary>Reads the `public const int` fields of the constants class: name = action, value = id.</summary>
        public static void DefineActions(Type constsClass)
        {
            foreach (FieldInfo field in constsClass.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && field.FieldType == typeof(int))
                    namesById[(int)field.GetRawConstantValue()] = field.Name;
            }
        }

        /// <summary>
        /// The device the player used last, as GetLastActiveController reports it (Joystick: a
        /// gamepad, Mouse: back to the mouse) until the next action press, which is the keyboard's.
        /// </summary>
        public static void SetLastActiveController(ControllerType type)
        {
            lastActive = new Controller(type);
        }

        /// <summary>The action is just pressed during the next frame and just released the frame after.</summary>
        public static void PressAction(string name)
        {
            Hook();
            pendingPresses.Add(Key(name));
        }

        internal static string NameOf(int actionId)
        {
            string name;
            return namesById.TryGetValue(actionId, out name) ? name : null;
        }

        internal static string Key(string name)
        {
            if (name == null) return "";
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c)) sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString();
        }

        private static void Hook()
        {
            // Removing first keeps exactly one subscription.
            EngineLoop.BeforeUpdate -= OnBeforeUpdate;
            EngineLoop.BeforeUpdate += OnBeforeUpdate;
            EngineLoop.EndOfFrame -= OnEndOfFrame;
            EngineLoop.EndOfFrame += OnEndOfFrame;
        }

        private static void OnBeforeUpdate()
        {
            foreach (string key in pendingPresses)
                pressed.Add(key);
            pendingPresses.Clear();
            if (pressed.Count > 0) lastActive = new Controller(ControllerType.Keyboard);

            foreach (string key in released)
                player.Fire(key, InputActionEventType.ButtonJustReleased);
            foreach (string key in pressed)
                player.Fire(key, InputActionEventType.ButtonJustPressed);
        }

        private static void OnEndOfFrame()
        {
            released.Clear();
            released.UnionWith(pressed);
            pressed.Clear();
        }
    }
}
