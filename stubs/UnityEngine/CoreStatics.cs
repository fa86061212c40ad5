// Stand-in for Unity's engine (UnityEngine): Time, Input, Application, Debug, Screen, Cursor, Gizmos,
// settings, attributes and enums, written from the game's callers.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)EngineLoop.time; } }
        public static float deltaTime { get { return EngineLoop.deltaTime; } }
        /// <summary>
        /// Grows by a fixed 1/60 s per EngineLoop.Frame call, not by the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)EngineLoop.realTime; } }
        public static float timeSinceLevelLoad { get { return (float)(EngineLoop.time - EngineLoop.levelLoadTime); } }
        public static int frameCount { get { return EngineLoop.FrameCount; } }

        public static float timeScale
        {
            get { return EngineLoop.timeScale; }
            set { EngineLoop.timeScale = value; }
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get { return EngineLoop.mousePosition; } }
        public static float GetAxis(string axisName) { return 0f; } // no device: every axis is at rest
        public static bool GetKeyDown(KeyCode key) { return EngineLoop.KeyDown(key); }
        public static bool GetMouseButtonDown(int button) { return EngineLoop.MouseDown(button); }
        public static bool GetMouseButtonUp(int button) { return EngineLoop.MouseUp(button); }
        public static bool GetMouseButton(int button) { return EngineLoop.MouseHeld(button); }
    }

    public static class Application
    {
        public static string streamingAssetsPath { get; set; } = "StreamingAssets";
        public static string persistentDataPath { get; set; } = "PersistentData";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// Always English in this stub; Unity reports the language of the operating system.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL to standard output; Unity hands it to the system to open.
            Console.Out.WriteLine("OpenURL " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void Log(object message, Object context) { Console.Error.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Console.Error.WriteLine(format, args); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarningFormat(string format, params object[] args) { Console.Error.WriteLine("Warning: " + string.Format(format, args)); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Screen
    {
        private static Resolution current = new Resolution { width = 1920, height = 1080 };

        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        public static Resolution currentResolution { get { return current; } }
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// A fixed list of three sizes here; Unity lists the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            current = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
    }

    public class UnityException : Exception
    {
    }

    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        F = 102,
        X = 120,
        Z = 122,
        KeypadEnter = 271
    }

    public enum SystemLanguage
    {
        English
    }

    public enum ThreadPriority
    {
        Low = 0,
        Normal = 2
    }

    public enum CursorMode
    {
        Auto
    }

    // ---------------------------------------------------------------- attributes

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The text is dropped in this stub; Unity keeps it in a public header field, as Tooltip
        /// and Range keep their arguments.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;

        /// <summary>
        /// Only the one-type form exists here; Unity also takes two or three required types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
