/*
 * Bridges the Java mention-click listener to a C# callback, handing it the clicked user's id on
 * Unity's main thread.
 */
using System;
using GetSocialSdk.Core;

namespace GetSocialSdk.Ui
{
    public class MentionClickListenerProxy : JavaInterfaceProxy
    {
        private readonly Action<String> _onMentionClickListener;

        public MentionClickListenerProxy(Action<string> onMentionClickListener)
            : base("im.getsocial.sdk.ui.MentionClickListener")
        {
            _onMentionClickListener = onMentionClickListener;
        }

        void onMentionClicked(string userId)
        {
            // The callback runs later on the main thread, not inside this Java call.
            ExecuteOnMainThread(() =>
            {
                _onMentionClickListener.Invoke(userId);
            });
        }
    }
}
