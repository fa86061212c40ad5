// Stand-in for Unity's engine (UnityEngine.EventSystems): the selected-object tracker, event data and handler interfaces; written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    // Base of the UI components: the usual messages as overridable methods.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int clickCount { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
    }

    // Tracks the selected GameObject. The last enabled EventSystem is current.
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        private static EventSystem s_Current;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        public static EventSystem current => s_Current;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        // True while SetSelectedGameObject is calling OnDeselect/OnSelect.
        public bool alreadySelecting => m_SelectionGuard;

        protected override void Awake()
        {
            base.Awake();
            if (s_Current == null) s_Current = this;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Remove(this);
            s_Systems.Add(this);
            s_Current = this;
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            if (ReferenceEquals(s_Current, this))
                s_Current = s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null;
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // Calls IDeselectHandler.OnDeselect on the old object's components, then ISelectHandler.OnSelect on the new one's.
        // A call made while already selecting is refused (logged), as in Unity.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + (selected != null ? selected.name : "null") + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        // The stand-in has no pointer raycasting: the pointer is never over UI.
        public bool IsPointerOverGameObject() => false;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

        // Calls functor on every component of target (only target itself, not its children) that implements T
        // and is active and enabled. Returns true when at least one handler ran. A handler's exception
        // is reported as one from Update is, and the others still run.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool handled = false;
            foreach (Component c in target.GetComponentsInChildren<Component>(true))
            {
                if (c == null || c.gameObject != target || !(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                try { functor(handler, eventData); }
                catch (System.Exception e) { EngineLoop.Report(e); }
                handled = true;
            }
            return handled;
        }
    }
}
