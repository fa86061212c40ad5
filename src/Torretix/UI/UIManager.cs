using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Torretix.UI
{
    /// <summary>
    /// Knows the windows of the scene (every Window under this object, inactive ones included) and
    /// keeps the open ones as a stack whose top is the active window. An opened window goes on top
    /// and takes the focus; a closed one leaves the stack and, if it still had the focus, hands it
    /// back to what had it before. Modal windows open on top without closing anything and are
    /// tracked apart, so ActiveModalWindow tells whether one is showing.
    /// </summary>
    public class UIManager : SingletonMonoBehaviour<UIManager>
    {
        /// <summary>
        /// Labels the shop windows punch when the money or the slots are short; set to the top
        /// panel's labels.
        /// </summary>
        public Transform moneyLabel;
        public Transform slotsLabel;
        public Transform truckSlotsLabel;

        public event Action<Window> OnWindowOpen;
        public event Action<Window> OnWindowClose;

        private readonly List<Window> windows = new List<Window>();

        /// <summary>
        /// The last entry is the active window.
        /// </summary>
        private readonly List<Window> openedWindows = new List<Window>();

        private readonly List<Window> modalWindows = new List<Window>();

        private int lastOpenFrame = -1;
        private int lastCloseFrame = -1;

        /// <summary>
        /// Cleared only while CloseActiveWindowWithPrefs closes a window without giving the focus
        /// back.
        /// </summary>
        private bool restoreFocusOnClose = true;

        /// <summary>
        /// The topmost open modal window, or null when none is open.
        /// </summary>
        public Window ActiveModalWindow
        {
            get
            {
                PruneDestroyed();
                return modalWindows.Count > 0 ? modalWindows[modalWindows.Count - 1] : null;
            }
        }

        /// <summary>
        /// False during the frame in which a window closed, so the press that closed it does not
        /// also act on the world behind it.
        /// </summary>
        public bool IsAfterCloseFrameSkipped
        {
            get { return Time.frameCount > lastCloseFrame; }
        }

        protected override void Awake()
        {
            base.Awake();
            windows.AddRange(GetComponentsInChildren<Window>(true));
        }

        /// <summary>
        /// Gamepad Cancel closes the active window. It runs after every Update, so a window that
        /// handles Cancel itself (modal, options, pause) has already closed and nothing more closes
        /// this frame; a window opened this frame stays.
        /// </summary>
        private void LateUpdate()
        {
            if (!InputManager.DoesInstanceExist() || !InputManager.Instance.player.GetButtonDown("Cancel"))
            {
                return;
            }

            Window window = GetActiveWindow();
            if (window != null && window.closeOnCancel && IsAfterCloseFrameSkipped && lastOpenFrame != Time.frameCount)
            {
                CloseActiveWindow(true);
            }
        }

        /// <summary>
        /// The window of exactly type T, else the first one that is a T; null when the scene has
        /// none. Windows added under this object after Awake are found by looking again.
        /// </summary>
        public T GetWindow<T>() where T : Window
        {
            T window = FindWindow<T>();
            if (window == null)
            {
                foreach (Window child in GetComponentsInChildren<Window>(true))
                {
                    if (!windows.Contains(child))
                    {
                        windows.Add(child);
                    }
                }
                window = FindWindow<T>();
            }
            return window;
        }

        private T FindWindow<T>() where T : Window
        {
            foreach (Window window in windows)
            {
                if (window != null && window.GetType() == typeof(T))
                {
                    return (T)window;
                }
            }

            foreach (Window window in windows)
            {
                T typed = window as T;
                if (typed != null)
                {
                    return typed;
                }
            }

            return null;
        }

        /// <summary>
        /// With closeOpened every other open window is closed first, so the window shows alone.
        /// </summary>
        public void OpenWindow(Window window, bool closeOpened = false)
        {
            if (closeOpened)
            {
                foreach (Window opened in new List<Window>(openedWindows))
                {
                    if (opened != window)
                    {
                        opened.Close();
                    }
                }
            }

            window.Open();
        }

        /// <summary>
        /// Closes the window of type T when it is open, opens it otherwise; the window is returned
        /// either way.
        /// </summary>
        public T ToggleWindow<T>() where T : Window
        {
            T window = GetWindow<T>();
            if (IsWindowOpen(window))
            {
                window.Close();
            }
            else
            {
                window.Open();
            }
            return window;
        }

        /// <summary>
        /// Opens the window of type T on top of the open ones as a modal window.
        /// </summary>
        public T OpenModalWindow<T>() where T : Window
        {
            T window = GetWindow<T>();
            modalWindows.Remove(window);
            modalWindows.Add(window);
            window.Open();
            return window;
        }

        public void CloseActiveWindow(bool dropFocus = false)
        {
            CloseActiveWindowWithPrefs(dropFocus, true);
        }

        /// <summary>
        /// dropFocus clears the selected UI control before the window closes; restoreFocus hands the
        /// focus back to what had it before the window (callers that already moved the focus pass
        /// false).
        /// </summary>
        public void CloseActiveWindowWithPrefs(bool dropFocus = false, bool restoreFocus = false)
        {
            if (dropFocus && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }

            Window window = GetActiveWindow();
            if (window == null)
            {
                return;
            }

            restoreFocusOnClose = restoreFocus;
            try
            {
                window.Close();
            }
            finally
            {
                restoreFocusOnClose = true;
            }
        }

        public bool IsAnyWindowOpen()
        {
            PruneDestroyed();
            return openedWindows.Count > 0;
        }

        public bool IsWindowOpen(Window window)
        {
            return window != null && openedWindows.Contains(window);
        }

        /// <summary>
        /// Called by Window.Open. A window already open only moves to the top.
        /// </summary>
        internal void OnWindowOpened(Window window)
        {
            if (!windows.Contains(window))
            {
                windows.Add(window);
            }

            if (openedWindows.Remove(window))
            {
                openedWindows.Add(window);
                return;
            }

            openedWindows.Add(window);
            lastOpenFrame = Time.frameCount;

            if (FocusManager.DoesInstanceExist())
            {
                FocusManager.Instance.SetFocus(window);
            }

            if (OnWindowOpen != null)
            {
                OnWindowOpen(window);
            }
        }

        /// <summary>
        /// Called by Window.Close, before the window is switched off. A window that is not open is
        /// ignored.
        /// </summary>
        internal void OnWindowClosed(Window window)
        {
            if (!openedWindows.Remove(window))
            {
                return;
            }
            modalWindows.Remove(window);
            lastCloseFrame = Time.frameCount;

            if (restoreFocusOnClose && FocusManager.DoesInstanceExist() &&
                ReferenceEquals(FocusManager.Instance.CurrentlyFocused, window))
            {
                FocusManager.Instance.RestorePreviousFocus();
            }

            if (OnWindowClose != null)
            {
                OnWindowClose(window);
            }
        }

        /// <summary>
        /// Drops a window that was switched off without Close, raising no event.
        /// </summary>
        internal void ForgetWindow(Window window)
        {
            openedWindows.Remove(window);
            modalWindows.Remove(window);
        }

        private Window GetActiveWindow()
        {
            PruneDestroyed();
            return openedWindows.Count > 0 ? openedWindows[openedWindows.Count - 1] : null;
        }

        private void PruneDestroyed()
        {
            openedWindows.RemoveAll(w => w == null);
            modalWindows.RemoveAll(w => w == null);
        }
    }
}
