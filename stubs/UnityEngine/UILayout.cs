// Stand-in for Unity's engine (UnityEngine.UI): layout components and scroll views that hold their state (no layout pass runs); written from the game's callers.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredHeight { get; }
    }

    // Sizes are held for callers; -1 means unset, as in Unity.
    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        // Preferred height of one child: the largest minHeight/preferredHeight among its layout elements.
        protected static float ChildHeight(Transform child)
        {
            float h = 0f;
            foreach (Component c in child.GetComponentsInChildren<Component>(true))
            {
                if (c == null || c.gameObject != child.gameObject || !(c is ILayoutElement e)) continue;
                if (c is Behaviour b && !b.enabled) continue;
                h = Mathf.Max(h, e.preferredHeight);
                if (c is LayoutElement le) h = Mathf.Max(h, le.minHeight);
            }
            return h;
        }

        public abstract float preferredHeight { get; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    // Preferred height: the tallest active child.
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredHeight
        {
            get
            {
                float h = 0f;
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    if (child.gameObject.activeSelf) h = Mathf.Max(h, ChildHeight(child));
                }
                return h;
            }
        }
    }

    // Preferred height: the active children's heights plus spacing between them.
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override float preferredHeight
        {
            get
            {
                float h = 0f;
                int n = 0;
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    if (!child.gameObject.activeSelf) continue;
                    h += ChildHeight(child);
                    n++;
                }
                return n > 1 ? h + spacing * (n - 1) : h;
            }
        }
    }

    // Setting scaleFactor also sets it on the Canvas of the same object.
    public class CanvasScaler : UIBehaviour
    {
        private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set
            {
                m_ScaleFactor = Mathf.Max(0.01f, value);
                Canvas canvas = GetComponent<Canvas>();
                if (canvas != null) canvas.scaleFactor = m_ScaleFactor;
            }
        }
    }

    // Holds the normalized scroll position (0..1 each axis, 1 = top for vertical); content does not move.
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent());
            set => m_OnValueChanged = value;
        }

        // onValueChanged fires on change.
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                Vector2 v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v.x == m_NormalizedPosition.x && v.y == m_NormalizedPosition.y) return;
                m_NormalizedPosition = v;
                onValueChanged.Invoke(v);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value);
        }
    }
}
