using Torretix.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>UI pieces shared by the scene builders.</summary>
    public static class Ui
    {
        /// <summary>
        /// A closed window under the canvas, named after its type: the object is inactive (a
        /// window opens by activation); Kit.Finish fills its widget fields.
        /// </summary>
        public static T Window<T>(GameObject canvas, string name = null) where T : Component
        {
            GameObject go = Kit.Child(canvas, name ?? typeof(T).Name);
            go.AddComponent<RectTransform>();
            T w = go.AddComponent<T>();
            go.SetActive(false);
            return w;
        }

        /// <summary>A button child whose onClick the editor wired to `onClick`.</summary>
        public static Button Button(GameObject parent, string name, UnityAction onClick)
        {
            Button b = Kit.Child<Button>(parent, name);
            Kit.Child<Text>(b.gameObject, "Text").text = name;
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        /// <summary>A button that is also a serialized field of the owner.</summary>
        public static Button Button(Component owner, string field, UnityAction onClick)
        {
            Button b = Button(owner.gameObject, field, onClick);
            Kit.Wire(owner, field, b);
            return b;
        }

        /// <summary>A child holding a BaseContainer (IUIContainer), its object wired into the owner's GameObject field.</summary>
        public static BaseContainer Container(Component owner, string field)
        {
            BaseContainer c = Kit.Child<BaseContainer>(owner.gameObject, field);
            Kit.Wire(owner, field, c.gameObject);
            return c;
        }

        /// <summary>The canvas root (the scene adds its UIManager).</summary>
        public static GameObject Canvas(string name = "Canvas")
        {
            GameObject canvas = Kit.Root(name);
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            return canvas;
        }
    }
}
