/*
 * Turns typed lines into actions on the running game and advances the engine after each one. Run
 * echoes the line and dispatches on its first word to a handler. Any failure becomes a counted
 * "error:" line. Run then runs that command's frames, one unless frames or seconds says otherwise,
 * so each command sees the effects of the frames before it. Handlers that name objects resolve
 * them with Find, which walks slash paths from the scene roots, and Need, which turns a miss into
 * a CommandException. The quit flag, the error count and the last click's object, time and count
 * are statics shared by all commands; Reset clears the first two.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// The typed commands of the start (shared/design.md, "The start's typed commands"), one a line.
    /// Each is echoed as "> line" and runs at least one frame after it. Errors are printed as
    /// "error: ..." lines and the run goes on.
    /// </summary>
    public static class Commands
    {
        /// <summary>Where command output and error lines go (standard output by default).</summary>
        public static TextWriter Out = Console.Out;

        /// <summary>Set by `quit` or Application.Quit().</summary>
        public static bool QuitRequested
        {
            // True once either the quit command ran or the engine itself was asked to quit, so
            // RunAll and RunFrames stop in both cases.
            get { return quit || EngineLoop.QuitRequested; }
        }

        /// <summary>Number of "error:" lines printed so far.</summary>
        public static int Errors { get; private set; }

        /// <summary>
        /// Set only by the quit command and cleared only by Reset.
        /// </summary>
        private static bool quit;

        // The last click's object, real time and count: a click on that object within 0.3 s counts
        // one more, as Unity's input module counts.
        private static GameObject lastClicked;
        private static float lastClickTime;
        private static int clickCount;

        /// <summary>Runs the lines of a reader until its end or quit.</summary>
        public static void RunAll(TextReader reader)
        {
            string line;
            // The quit check comes before each read, so once quit is requested no further line is
            // read, even if the reader has more.
            while (!QuitRequested && (line = reader.ReadLine()) != null)
            {
                Run(line);
            }
        }

        /// <summary>Runs one typed command.</summary>
        public static void Run(string line)
        {
            // Blank lines and lines starting with '#' return here: they are not echoed, count no
            // error and run no frame.
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            Out.WriteLine("> " + line);

            // At most two parts: the command word and everything after it, which keeps its inner
            // spaces for paths and arguments. The line is non-empty after the trim, so parts
            // always has a first entry.
            string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // The command word is matched case-insensitively; the arguments keep their case.
            string cmd = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            int frames = 1;

            try
            {
                switch (cmd)
                {
                    case "frames":
                        // A count below 1 still runs one frame. A non-number throws a
                        // FormatException, which the general catch below reports; one frame still
                        // runs.
                        frames = Math.Max(1, int.Parse(rest, CultureInfo.InvariantCulture));
                        break;
                    case "seconds":
                        // Seconds become frames by dividing by the frame step and rounding up. The
                        // 0.001 taken off keeps float noise from adding a frame: a quotient of
                        // 5.0000005 gives 5, not 6, while 5.4 still gives 6.
                        frames = Math.Max(1, (int)Math.Ceiling(float.Parse(rest, CultureInfo.InvariantCulture) / EngineLoop.FrameStep - 0.001f));
                        break;
                    case "click":
                        Click(rest);
                        break;
                    case "call":
                        Call(rest);
                        break;
                    case "touch":
                        Touch(rest);
                        break;
                    case "key":
                        // A name that is no Rewired action but a keyboard key (Z, X, F...) presses that key.
                        KeyCode code;
                        // A name that is a field of RewiredConsts.Action always goes to Rewired,
                        // even when a KeyCode has the same name. Everything that is neither goes
                        // to PressAction too.
                        if (typeof(RewiredConsts.Action).GetField(rest) == null && Enum.TryParse(rest, out code)) EngineLoop.PressKey(code);
                        else Rewired.ReInput.PressAction(rest);
                        break;
                    case "mouse":
                        Mouse(rest);
                        break;
                    case "set":
                        Set(rest);
                        break;
                    case "print":
                        Print(rest);
                        break;
                    case "tree":
                        Tree(rest);
                        break;
                    case "scene":
                        int index;
                        // A number loads by build index, as Boot registers them; anything else
                        // loads by scene name.
                        if (int.TryParse(rest, out index)) SceneManager.LoadScene(index);
                        else SceneManager.LoadScene(rest);
                        break;
                    case "quit":
                        // Returns before RunFrames, so quit runs no frame after itself.
                        quit = true;
                        return;
                    default:
                        // An unknown word still counts as an error, and the default single frame
                        // still runs.
                        Error("unknown command: " + cmd);
                        break;
                }
            }
            catch (CommandException e)
            {
                // Handlers' own failures print just their message, without a type name or stack
                // trace.
                Error(e.Message);
            }
            catch (Exception e)
            {
                // Call invokes methods by reflection, which wraps what the target throws in a
                // TargetInvocationException; unwrapping shows the real exception's type and
                // message.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Error(cmd + ": " + e.GetType().Name + ": " + e.Message);
                // The full exception, stack included, goes to standard error, so Out keeps one
                // line per error.
                Console.Error.WriteLine(e);
            }

            // Reached after an error as well, so a failed command still advances the game by its
            // frames.
            RunFrames(frames);
        }

        /// <summary>Runs n frames, stopping early when the game asks to quit.</summary>
        public static void RunFrames(int n)
        {
            // The engine's quit flag is checked before each frame. A frame that throws is reported
            // and the loop goes on with the next frame.
            for (int i = 0; i < n && !EngineLoop.QuitRequested; i++)
            {
                try
                {
                    EngineLoop.Frame();
                }
                catch (Exception e)
                {
                    // The error line names the engine's frame count so a failing frame can be
                    // placed in the session.
                    Error("frame " + EngineLoop.FrameCount + ": " + e.GetType().Name + ": " + e.Message);
                    Console.Error.WriteLine(e);
                }
            }
        }

        /// <summary>Resets the quit flag and error count (tests).</summary>
        public static void Reset()
        {
            // The last click's object, time and count are not touched here.
            quit = false;
            Errors = 0;
        }

        private static void Error(string message)
        {
            // Program turns any nonzero count into exit code 1.
            Errors++;
            Out.WriteLine("error: " + message);
        }

        /// <summary>
        /// Marks failures a handler detects itself. Run prints their message alone, unlike other
        /// exceptions.
        /// </summary>
        private class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }

        // ---------------------------------------------------------------- paths

        /// <summary>
        /// The object at a slash-separated path of names from a scene root (roots of every loaded
        /// scene, DontDestroyOnLoad ones included). Active objects win over inactive ones of the
        /// same name. A name ending in [N] takes the N-th (from 0) of the objects of that name under
        /// one parent (list rows and cells that share a name). Null when nothing matches.
        /// </summary>
        public static GameObject Find(string path)
        {
            // A null or empty path gives null, which Need reports as "no object at".
            if (string.IsNullOrEmpty(path)) return null;
            // Leading and trailing slashes are ignored, so "/Canvas/Panel/" equals "Canvas/Panel".
            string[] names = path.Trim('/').Split('/');
            // Destroyed roots compare equal to null in Unity and are skipped.
            IEnumerable<GameObject> candidates = Named(EngineLoop.AllRoots().Where(r => r != null), names[0]);
            for (int i = 1; i < names.Length; i++)
            {
                string name = names[i];
                // Every candidate with the previous name is searched, so the path follows all
                // same-named branches at once. ToList evaluates each level once rather than
                // re-running the whole chain later.
                candidates = candidates.SelectMany(c => Named(Children(c), name)).ToList();
            }
            List<GameObject> found = candidates.ToList();
            // Example: two objects match and the first is inactive; the active second one is
            // returned. When none is active, the first match is returned.
            return found.FirstOrDefault(g => g.activeInHierarchy) ?? found.FirstOrDefault();
        }

        private static IEnumerable<GameObject> Named(IEnumerable<GameObject> objects, string name)
        {
            // "Row[2]" gives open = 3 and the digits "2", so the third object named "Row" is
            // taken. open > 0 needs a base name before the bracket. A name like "Row[x]" fails the
            // parse and is matched literally.
            int open = name.LastIndexOf('[');
            int n;
            if (name.EndsWith("]") && open > 0 && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out n))
            {
                string baseName = name.Substring(0, open);
                // The index counts within one parent's children, in sibling order; for the first
                // name it counts across all roots in AllRoots order.
                return objects.Where(x => x.name == baseName).Skip(n).Take(1);
            }
            return objects.Where(x => x.name == name);
        }

        /// <summary>The path of an object from its root, as Find takes it.</summary>
        public static string PathOf(GameObject go)
        {
            // Walks up through the parents to the root. The path carries no [N] index, even where
            // siblings share a name.
            string path = go.name;
            Transform t = go.transform.parent;
            while (t != null)
            {
                path = t.name + "/" + path;
                t = t.parent;
            }
            return path;
        }

        private static Component[] ComponentsOf(GameObject go)
        {
            // Inactive children are included so that the filter below can keep just the object's
            // own components, null entries dropped, in the order GetComponentsInChildren returns
            // them.
            return go.GetComponentsInChildren<Component>(true).Where(c => c != null && c.gameObject == go).ToArray();
        }

        private static IEnumerable<GameObject> Children(GameObject go)
        {
            // Only direct children, in sibling order.
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                yield return t.GetChild(i).gameObject;
            }
        }

        private static GameObject Need(string path)
        {
            GameObject go = Find(path);
            // Turns a miss into a CommandException, so a command can go on using the returned
            // object without a null check.
            if (go == null) throw new CommandException("no object at " + path);
            return go;
        }

        private static void SplitFirst(string text, out string first, out string rest)
        {
            // Works like Run's split: the first word and the trimmed rest. Empty text gives two
            // empty strings.
            string[] parts = text.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            first = parts.Length > 0 ? parts[0] : "";
            rest = parts.Length > 1 ? parts[1].Trim() : "";
        }

        // ---------------------------------------------------------------- commands

        /// <summary>
        /// A pointer click as Unity's EventSystem gives it: the press selects a selectable (OnSelect),
        /// then every click handler of the object runs (a Button's onClick, a Toggle flips, a list row).
        /// A second click on the same object within Unity's double-click time (0.3 s) has clickCount 2.
        /// </summary>
        private static void Click(string path)
        {
            GameObject go = Need(path);
            // Inactive objects are refused, as a user could not click them either.
            if (!go.activeInHierarchy) throw new CommandException("not active: " + path);
            Selectable selectable = go.GetComponent<Selectable>();
            // A Selectable that is not interactable is refused. An object without any Selectable
            // passes this check.
            if (selectable != null && !selectable.interactable) throw new CommandException("button not interactable: " + path);
            // Example: clicking one object twice within 0.3 s of real time gives 1 then 2, and a
            // third quick click gives 3. Another object, or a longer pause, starts again at 1.
            clickCount = go == lastClicked && Time.realtimeSinceStartup - lastClickTime < 0.3f ? clickCount + 1 : 1;
            lastClicked = go;
            lastClickTime = Time.realtimeSinceStartup;
            var pointer = new PointerEventData(EventSystem.current) { clickCount = clickCount };
            // The pointer-down result is ignored; only a click handler decides whether the click
            // counts.
            ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerDownHandler);
            // ExecuteEvents.Execute calls handlers on this object only and does not climb to
            // parents, so the path must name the object that has the click handler.
            if (!ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerClickHandler))
                throw new CommandException("nothing clickable at " + path);
        }

        private static void Call(string text)
        {
            string path, rest, method;
            SplitFirst(text, out path, out rest);
            // Splits "PATH METHOD ARGS" in two steps; an empty method means fewer than two words
            // were given.
            SplitFirst(rest, out method, out rest);
            if (method.Length == 0) throw new CommandException("call needs PATH METHOD [ARGS]");
            GameObject go = Need(path);
            // Arguments are whitespace-separated, so one argument cannot contain a space.
            string[] args = rest.Length == 0 ? new string[0] : rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // Components are tried in order, and the first one with a fitting public method is the
            // only one called.
            foreach (Component component in ComponentsOf(go))
            {
                if (component == null) continue;
                // Public instance and static methods with the exact name whose parameter count
                // fits. An overload taking exactly the given number of arguments comes before one
                // that needs defaults. With one argument, Foo(int) is chosen over Foo(int, int =
                // 0).
                MethodInfo m = component.GetType()
                    .GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                    .Where(x => x.Name == method && FitsArgs(x.GetParameters(), args.Length))
                    .OrderBy(x => x.GetParameters().Length == args.Length ? 0 : 1)
                    .FirstOrDefault();
                if (m == null) continue;
                // Static methods are invoked with no target.
                object result = m.Invoke(m.IsStatic ? null : component, ConvertArgs(m.GetParameters(), args));
                // A non-void result is printed as "path.method = value". An IEnumerator result is
                // started as a coroutine on the component when it is a MonoBehaviour. Void methods
                // print nothing.
                if (m.ReturnType != typeof(void) && !(result is System.Collections.IEnumerator))
                {
                    Out.WriteLine(PathOf(go) + "." + method + " = " + Show(result));
                }
                else if (result is System.Collections.IEnumerator && component is MonoBehaviour)
                {
                    ((MonoBehaviour)component).StartCoroutine((System.Collections.IEnumerator)result);
                }
                return;
            }
            throw new CommandException("no public method " + method + " with " + args.Length + " argument(s) at " + path);
        }

        private static bool FitsArgs(ParameterInfo[] ps, int count)
        {
            // The argument count must lie between the required and the total parameter count: (int
            // a, string b = "x") takes 1 or 2 arguments.
            int required = ps.Count(p => !p.IsOptional);
            return count >= required && count <= ps.Length;
        }

        private static object[] ConvertArgs(ParameterInfo[] ps, string[] args)
        {
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                // Parameters past the given arguments take their declared default values.
                values[i] = i < args.Length ? ConvertArg(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
            }
            return values;
        }

        private static object ConvertArg(string text, Type type)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            // Numbers are parsed with the invariant culture, so "1.5" uses a decimal point
            // whatever the machine's locale.
            if (type == typeof(string)) return text;
            if (type == typeof(int)) return int.Parse(text, inv);
            if (type == typeof(float)) return float.Parse(text, inv);
            if (type == typeof(double)) return double.Parse(text, inv);
            if (type == typeof(bool)) return bool.Parse(text);
            // Enum names are matched ignoring case.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            // A Nullable<T> parameter is filled as T, so the text always gives a value, never
            // null.
            if (Nullable.GetUnderlyingType(type) != null) return ConvertArg(text, Nullable.GetUnderlyingType(type));
            if (type == typeof(GameObject)) return Need(text);
            // Object and component arguments are given as paths; an object that lacks the
            // component passes GetComponent's null.
            if (typeof(Component).IsAssignableFrom(type)) return Need(text).GetComponent(type);
            // object or anything else: guess int, float, bool, then string
            int iv; float fv; bool bv;
            // Guesses in this order: "3" becomes int 3, "3.5" float 3.5, "true" a bool, anything
            // else stays a string.
            if (int.TryParse(text, NumberStyles.Integer, inv, out iv)) return iv;
            if (float.TryParse(text, NumberStyles.Float, inv, out fv)) return fv;
            if (bool.TryParse(text, out bv)) return bv;
            return text;
        }

        private static void Touch(string path)
        {
            GameObject go = Need(path);
            // The first ITouchable among the object's own components is used.
            ITouchable touchable = ComponentsOf(go).OfType<ITouchable>().FirstOrDefault();
            if (touchable == null) throw new CommandException("nothing touchable at " + path);
            // The pointer goes over the object first (a walk order reads Input.mousePosition).
            if (Camera.main != null) EngineLoop.SetMouse(Camera.main.WorldToScreenPoint(go.transform.position), -1, false, false);
            // One frame runs with the pointer over the object before the touch, so code that reads
            // the pointer position sees it.
            RunFrames(1);
            // The touch is given the object's world position.
            touchable.ProcessTouch(go.transform.position);
        }

        /// <summary>
        /// `mouse X Y [BUTTON]`: the pointer over the world point (X, Y) as the main camera shows it,
        /// and a click of BUTTON (0 left, 1 right): pressed during the next frame, released the frame after.
        /// </summary>
        private static void Mouse(string text)
        {
            string[] a = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length < 2) throw new CommandException("mouse needs X Y [BUTTON]");
            CultureInfo inv = CultureInfo.InvariantCulture;
            // BUTTON defaults to 0, the left button.
            int button = a.Length > 2 ? int.Parse(a[2], inv) : 0;
            if (Camera.main == null) throw new CommandException("no main camera");
            // The world point lies at z = 0 and is mapped to the screen by the main camera.
            Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(float.Parse(a[0], inv), float.Parse(a[1], inv), 0f));
            EngineLoop.SetMouse(screen, button, true, false);
            // The press is seen in this frame. The release is set afterwards and takes effect in
            // the frame that Run runs after the command.
            RunFrames(1);
            EngineLoop.SetMouse(screen, button, false, true);
        }

        private static void Set(string text)
        {
            string path, value;
            // The value is all the text after the path, so an InputField can be given text with
            // spaces.
            SplitFirst(text, out path, out value);
            GameObject go = Need(path);
            // Only what the user sees takes typing.
            if (!go.activeInHierarchy) throw new CommandException("not active: " + path);
            CultureInfo inv = CultureInfo.InvariantCulture;
            // Controls are tried in this order, and only the first one found is set. Each is set
            // through its property, so its onValueChanged listeners run as on user input.
            InputField input = go.GetComponent<InputField>();
            if (input != null) { input.text = value; return; }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null) { slider.value = float.Parse(value, inv); return; }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) { toggle.isOn = bool.Parse(value); return; }
            Dropdown dropdown = go.GetComponent<Dropdown>();
            if (dropdown != null) { dropdown.value = int.Parse(value, inv); return; }
            throw new CommandException("no InputField, Slider, Toggle or Dropdown at " + path);
        }

        private static void Print(string path)
        {
            GameObject go = Need(path);
            int count = 0;
            // Only active Text components on the object and below it, the object itself included;
            // newlines print as \n so each text stays on one line.
            foreach (Text text in go.GetComponentsInChildren<Text>(false))
            {
                if (!text.gameObject.activeInHierarchy) continue;
                Out.WriteLine(PathOf(text.gameObject) + ": " + (text.text ?? "").Replace("\n", "\\n"));
                count++;
            }
            // One placeholder line is printed when no active text was found.
            if (count == 0) Out.WriteLine(PathOf(go) + ": (no active text)");
        }

        private static void Tree(string path)
        {
            // Without a path, every active root is printed in AllRoots order.
            if (string.IsNullOrEmpty(path))
            {
                foreach (GameObject root in EngineLoop.AllRoots())
                {
                    if (root != null && root.activeInHierarchy) Tree(root, 0);
                }
                return;
            }
            GameObject go = Need(path);
            Tree(go, 0);
        }

        private static void Tree(GameObject go, int depth)
        {
            // Lists component type names and leaves out the Transform, including RectTransform,
            // which derives from it.
            string components = string.Join(", ", ComponentsOf(go)
                .Where(c => c != null && !(c is Transform))
                .Select(c => c.GetType().Name));
            Out.WriteLine(new string(' ', depth * 2) + go.name + (components.Length > 0 ? " [" + components + "]" : ""));
            foreach (GameObject child in Children(go))
            {
                // Inactive children are left out together with their whole subtree.
                if (child.activeInHierarchy) Tree(child, depth + 1);
            }
        }

        private static string Show(object value)
        {
            if (value == null) return "null";
            if (value is string) return (string)value;
            // Floats are printed with the invariant culture; other values use their own ToString.
            if (value is float) return ((float)value).ToString(CultureInfo.InvariantCulture);
            return value.ToString();
        }
    }
}
