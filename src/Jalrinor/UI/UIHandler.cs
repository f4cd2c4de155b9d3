/*
 * Routes taps to handlers: NGUIClick hands its object's name to the handler it names, and a
 * UIHandler returns whether it took the action. A toaster clears its text two seconds after each
 * Toast, and UIHelper starts an alpha tween.
 */
using System;
using Jalrinor.Cs;
using UnityEngine;

namespace Jalrinor.UI
{
    public enum UIAction
    {
        Click
    }

    public class UIHandler : MonoBehaviour
    {
        public virtual bool OnHandleAction(UIAction uiAction, string actionValue, UIEvent uiEvent)
        {
            // The base handler takes no action.
            return false;
        }
    }

    /// <summary>
    /// Sits on a button and names the handler that its taps go to.
    /// </summary>
    public class UIEvent : MonoBehaviour
    {
        public UIHandler handler;
    }

    public class NGUIClick : UIEvent
    {
        public object obj;

        /// <summary>
        /// NGUI calls this on a tap.
        /// </summary>
        public void OnClick()
        {
            // The handler field must be set before a tap, or this throws.
            handler.OnHandleAction(UIAction.Click, name, this);
        }
    }

    /// <summary>
    /// Shows a text on its label for two seconds.
    /// </summary>
    public class UIToaster : MonoBehaviour
    {
        private UILabel label;
        private float shownAt;

        public static UIToaster Instance
        {
            get { return SingletonScript<UIToaster>.Instance; }
        }

        void Awake()
        {
            label = gameObject.AddComponent<UILabel>();
        }

        public void Toast(string text)
        {
            label.text = text;
            shownAt = Time.time;
        }

        void Update()
        {
            // Runs each frame, so a new Toast restarts the two seconds.
            if (Time.time - shownAt > 2f)
            {
                label.text = string.Empty;
            }
        }
    }

    public static class UIHelper
    {
        public static void Begin(TweenAlpha tween, float from, float to, float duration, UITweener.Style style, Action onFinished)
        {
            tween.from = from;
            tween.to = to;
            tween.duration = duration;
            tween.style = style;
            tween.enabled = true;
            // onFinished is timed by Handler's delay from now, not by the tween, and runs after
            // duration seconds of game time.
            SingletonScript<Handler>.Instance.HandleDelay(_ => onFinished(), duration);
        }
    }
}
