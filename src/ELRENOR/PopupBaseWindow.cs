/*
 * A window that PopupManager opens on a canvas and keeps on its stack. Opening puts it on top of the stack (with the
 * shared blocker under it when it uses one) and raises onOpenPopup. Once closed it leaves the stack, is deactivated
 * when reusable (PopWindow finds it again) or destroyed otherwise, and raises onClosedPopup; a window destroyed while
 * open leaves the stack too. The policies PopupManager asks are serialized fields behind overridable methods. The
 * back button closes the top window when it allows it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    public class PopupBaseWindow : BaseWindow
    {
        [Header("Popup")]
        [SerializeField]
        protected bool reusable;
        [SerializeField]
        protected bool usesLoadingScreen;
        [SerializeField]
        protected bool usesBlocker = true;
        [SerializeField]
        protected Color blockerColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField]
        protected bool fullScreen;
        [SerializeField]
        protected string parentCanvas;
        [SerializeField]
        protected bool closeOnBackButton = true;

        public bool UnBlocable;
        public bool enforceScreenRatio;

        bool stacked;

        static PopupBaseWindow()
        {
            GameEventSystem.Events.OnBackButtonPressed.AddListener(OnBackButtonPressed, typeof(PopupBaseWindow));
        }

        public virtual string OverrideParentCanvas() => parentCanvas;

        public virtual bool IsReusable() => reusable;

        public virtual bool UsesLoadingScreen() => usesLoadingScreen;

        public virtual bool UsesBlocker() => usesBlocker;

        public virtual Color BlockerColor() => blockerColor;

        public virtual bool IsFullScreen() => fullScreen;

        // Opens at once, so the caller initialises an active window, and shows its Canvas from the next frame.
        public void OpenThenEnableCanvasAtNextFrame()
        {
            Open();
            Canvas canvas = GetComponent<Canvas>();
            if (canvas && canvas.enabled && gameObject.activeInHierarchy)
            {
                canvas.enabled = false;
                StartCoroutine(EnableCanvasAtNextFrame(canvas));
            }
        }

        IEnumerator EnableCanvasAtNextFrame(Canvas canvas)
        {
            yield return null;
            canvas.enabled = visible;
        }

        public override void OnOpening()
        {
            bool wasStacked = stacked;
            PopupManager.AddOnStack(this);
            stacked = true;
            base.OnOpening();
            if (!wasStacked)
            {
                GameEventSystem.Events.onOpenPopup.Invoke(this);
            }
        }

        public override void OnOpened()
        {
            base.OnOpened();
            if (UsesLoadingScreen())
            {
                PopupManager.HideLoadingScreen();
            }
        }

        public override void OnClosed()
        {
            bool wasStacked = stacked;
            LeaveStack();
            if (IsReusable())
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
            if (wasStacked)
            {
                GameEventSystem.Events.onClosedPopup.Invoke(this);
            }
            base.OnClosed();
        }

        protected override void OnDestroy()
        {
            if (stacked)
            {
                LeaveStack();
                GameEventSystem.Events.onClosedPopup.Invoke(this);
            }
            base.OnDestroy();
        }

        // PopupManager.Clear may have emptied the stack already.
        void LeaveStack()
        {
            if (stacked && PopupManager.stack.Contains(this))
            {
                PopupManager.RemoveFromStack(this);
            }
            stacked = false;
        }

        public virtual void OnBackButton() => Close();

        static void OnBackButtonPressed()
        {
            List<PopupBaseWindow> stack = PopupManager.stack;
            PopupBaseWindow top = stack.Count > 0 ? stack[stack.Count - 1] : null;
            if (top && top.closeOnBackButton && top.IsOpen)
            {
                top.OnBackButton();
            }
        }

        void OnApplicationQuit()
        {
            PopupManager.applicationQuiting = true;
        }
    }
}
