// Stand-in for Unity's engine (UnityEngine.UI): layout components and scroll views that hold their state (no layout pass runs); written from the game's callers.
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

    // Preferred height: the tallest active child.
    public class HorizontalLayoutGroup : LayoutGroup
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

    // Holds the vertical normalized scroll position (0..1, 1 = top); content does not move.
    public class ScrollRect : UIBehaviour
    {
        private float m_VerticalNormalizedPosition = 1f;

        public RectTransform content { get; set; }

        public float verticalNormalizedPosition
        {
            get => m_VerticalNormalizedPosition;
            set => m_VerticalNormalizedPosition = Mathf.Clamp01(value);
        }
    }
}
