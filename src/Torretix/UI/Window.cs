using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torretix.UI
{
    /// <summary>
    /// Base of every UI window. A window is a GameObject that stays inactive while closed; Open and
    /// Close switch it and report to UIManager, which keeps the stack of open windows, hands focus to
    /// the window and raises its open and close events. Windows declare their own Awake, so none is
    /// declared here.
    /// </summary>
    public class Window : MonoBehaviour, IFocusable
    {
        /// <summary>
        /// Whether the gamepad Cancel closes this window through UIManager. Windows that must end
        /// their own way (dialogs, level end) turn it off.
        /// </summary>
        public bool closeOnCancel = true;

        /// <summary>
        /// Shows the window on top of the open ones. UIManager.OpenWindow, ToggleWindow and
        /// OpenModalWindow come here, and a button may call it directly.
        /// </summary>
        public virtual void Open()
        {
            gameObject.SetActive(true);
            if (UIManager.DoesInstanceExist())
            {
                UIManager.Instance.OnWindowOpened(this);
            }
        }

        /// <summary>
        /// UIManager is told before the object is switched off, so OnWindowClose handlers that this
        /// window removes in OnDisable still hear about its own closing.
        /// </summary>
        public virtual void Close()
        {
            if (UIManager.DoesInstanceExist())
            {
                UIManager.Instance.OnWindowClosed(this);
            }
            gameObject.SetActive(false);
        }

        protected virtual void OnEnable()
        {
        }

        /// <summary>
        /// A window switched off by other means than Close (a parent switched off, the scene
        /// unloading) leaves the open-window stack without events.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (UIManager.DoesInstanceExist())
            {
                UIManager.Instance.ForgetWindow(this);
            }
        }

        /// <summary>
        /// The window got the focus (when it opens, or when a window above it closes): the first
        /// control is selected so a gamepad can move at once.
        /// </summary>
        public virtual void OnFocusBecome()
        {
            SelectFirstControl();
        }

        public virtual void OnFocusLost()
        {
        }

        /// <summary>
        /// The first active and interactable control under the window, in hierarchy order, or null
        /// when it has none.
        /// </summary>
        public GameObject GetFirstSelected()
        {
            foreach (Selectable selectable in GetComponentsInChildren<Selectable>(false))
            {
                if (selectable.IsInteractable())
                {
                    return selectable.gameObject;
                }
            }
            return null;
        }

        public void SelectFirstControl()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(GetFirstSelected());
            }
        }
    }
}
