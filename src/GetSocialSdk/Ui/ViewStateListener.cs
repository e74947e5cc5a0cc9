/*
 * Bridges the Java view-state listener to two optional C# callbacks, one for the UI opening and
 * one for it closing.
 */
using System;
using GetSocialSdk.Core;

namespace GetSocialSdk.Ui
{
    public class ViewStateListener : JavaInterfaceProxy
    {
        private Action _onOpen;
        private Action _onClose;

        public ViewStateListener(Action onOpen, Action onClose)
            : base("im.getsocial.sdk.ui.ViewStateListener")
        {
            _onOpen = onOpen;
            _onClose = onClose;
        }

        void onOpen()
        {
            // Unlike the other proxies, these callbacks run directly on the thread that called
            // from Java instead of being queued to the main thread; a null callback is skipped.
            if (_onOpen != null)
                _onOpen.Invoke();
        }

        void onClose()
        {
            if (_onClose != null)
                _onClose.Invoke();
        }
    }
}
