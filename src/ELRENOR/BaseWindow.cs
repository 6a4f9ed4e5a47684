/*
 * A panel of the interface that opens and closes. Open activates and shows it and calls OnOpening; Close calls
 * OnClosing and, through OnClosed, hides it and runs the callbacks given to Close(onClosed). With an Animator whose
 * controller has an "Open" or "Close" trigger, the trigger plays that animation and the animation's event calls
 * OnOpened or OnClosed at its end; otherwise they follow at once. Showing and hiding act on the window's Canvas, or
 * else on a CanvasGroup, so the window stays active (and listening) while hidden.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace ELRENOR
{
    public class BaseWindow : ELRENORMono
    {
        [SerializeField]
        protected Animator _animator;
        [SerializeField]
        protected AudioMixerGroup audioMixerGroup;
        [SerializeField]
        protected SFX onClickedSFX;
        [SerializeField]
        protected SFX onClosedSFX;

        protected bool visible = true;
        bool closing;
        Action onClosed;

        public bool IsOpen { get; private set; }

        protected virtual void Awake()
        {
            if (!_animator)
            {
                _animator = GetComponent<Animator>();
            }
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
            closing = false;
            IsOpen = true;
            SetVisible(true);
            OnOpening();
            if (!Animate("Open"))
            {
                OnOpened();
            }
        }

        public virtual void Close()
        {
            if (closing)
            {
                return;
            }
            closing = true;
            OnClosing();
            if (!Animate("Close"))
            {
                OnClosed();
            }
        }

        public void Close(Action onClosed)
        {
            this.onClosed += onClosed;
            Close();
        }

        public virtual void OnOpening()
        {
        }

        public virtual void OnOpened()
        {
        }

        public virtual void OnClosing()
        {
            IsOpen = false;
            PlayOnClosedSFX();
        }

        public virtual void OnClosed()
        {
            closing = false;
            IsOpen = false;
            SetVisible(false);
            Action callback = onClosed;
            onClosed = null;
            callback?.Invoke();
        }

        public virtual void SetVisible(bool visible)
        {
            this.visible = visible;
            Canvas canvas = GetComponent<Canvas>();
            if (canvas)
            {
                canvas.enabled = visible;
                return;
            }
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (!group && !visible)
            {
                group = gameObject.AddComponent<CanvasGroup>();
            }
            if (group)
            {
                group.alpha = visible ? 1f : 0f;
                group.interactable = group.blocksRaycasts = visible;
            }
        }

        protected virtual void PlayOnClosedSFX()
        {
            if (onClosedSFX)
            {
                SFXSingletonPlayer.StaticPlay(onClosedSFX, audioMixerGroup);
            }
        }

        // Sets the trigger if the animator's controller has it; false when there is nothing to play.
        protected bool Animate(string trigger)
        {
            if (!_animator || !_animator.isActiveAndEnabled || !_animator.runtimeAnimatorController)
            {
                return false;
            }
            foreach (AnimatorControllerParameter parameter in _animator.parameters)
            {
                if (parameter.name == trigger && parameter.type == AnimatorControllerParameterType.Trigger)
                {
                    _animator.SetTrigger(trigger);
                    return true;
                }
            }
            return false;
        }
    }
}
