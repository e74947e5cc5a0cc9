/*
 * Bridges the Java action-button listener to a C# callback. It receives the action and the post on
 * the calling thread and runs the callback on Unity's main thread.
 */
using System;
using GetSocialSdk.Core;
using UnityEngine;

namespace GetSocialSdk.Ui
{
    public class ActionButtonListenerProxy : JavaInterfaceProxy
    {
        private readonly Action<string, ActivityPost> _onButtonClicked;

        public ActionButtonListenerProxy(Action<string, ActivityPost> onButtonClicked)
            : base("im.getsocial.sdk.ui.activities.ActionButtonListener")
        {
            _onButtonClicked = onButtonClicked;
        }

        void onButtonClicked(string action, AndroidJavaObject post)
        {
Debug.Log(">>>>>>> XXXX");
            // The post is converted before the hop, so the callback gets a C# ActivityPost rather
            // than the Java object.
            var activityPost = new ActivityPost().ParseFromAJO(post);

            ExecuteOnMainThread(() =>
            {
                _onButtonClicked.Invoke(action, activityPost);
            });
        }
    }
}
