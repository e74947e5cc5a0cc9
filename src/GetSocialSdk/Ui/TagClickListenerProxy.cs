/*
 * Bridges the Java tag-click listener to a C# callback, handing it the clicked tag on Unity's main
 * thread.
 */
using System;
using GetSocialSdk.Core;

namespace GetSocialSdk.Ui
{
    public class TagClickListenerProxy : JavaInterfaceProxy
    {
        private readonly Action<String> _tagClickListener;

        public TagClickListenerProxy(Action<String> tagClickListener) : base("im.getsocial.sdk.ui.TagClickListener")
        {
            _tagClickListener = tagClickListener;
        }


        void onTagClicked(string tag)
        {
            // The tag is queued as a plain string, and the callback runs later on the main thread.
            ExecuteOnMainThread(() =>
            {
                _tagClickListener.Invoke(tag);
            });
        }
    }
}
