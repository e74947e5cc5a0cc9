// Stand-in for the parts of the GetSocial SDK that the project's copy of its Ui folder leaves
// out. The native view is a device: the bridge logs the view it is asked to show and answers true.
using System;
using System.Collections;
using UnityEngine;

namespace GetSocialSdk.Core
{
    public class JavaInterfaceProxy : AndroidJavaProxy
    {
        public JavaInterfaceProxy(string javaInterface)
        {
        }

        /// <summary>
        /// Runs the action on the next frame.
        /// </summary>
        protected void ExecuteOnMainThread(Action action)
        {
            var dispatcher = new GameObject("GetSocialMainThread").AddComponent<MainThreadDispatcher>();
            dispatcher.StartCoroutine(dispatcher.Run(action));
        }

        private class MainThreadDispatcher : MonoBehaviour
        {
            public IEnumerator Run(Action action)
            {
                yield return null;
                Destroy(gameObject);
                action();
            }
        }
    }

    public class ActivityPost
    {
        public ActivityPost ParseFromAJO(AndroidJavaObject ajo)
        {
            return this;
        }
    }
}

namespace GetSocialSdk.Ui
{
    public interface IGetSocialUiNativeBridge
    {
        bool ShowView(ViewBuilder view);
    }

    public class GetSocialUiNativeBridgeAndroid : IGetSocialUiNativeBridge
    {
        private static GetSocialUiNativeBridgeAndroid _instance;

        public static GetSocialUiNativeBridgeAndroid Instance
        {
            get { return _instance ?? (_instance = new GetSocialUiNativeBridgeAndroid()); }
        }

        public bool ShowView(ViewBuilder view)
        {
            Debug.Log("GetSocial view " + view.GetType().Name + " shown");
            return true;
        }
    }

    public abstract class ViewBuilder
    {
        public bool Show()
        {
            return GetSocialUiFactory.InstantiateGetSocialUi().ShowView(this);
        }
    }

    public class InvitesViewBuilder : ViewBuilder
    {
    }

    public static class GetSocialUi
    {
        public static InvitesViewBuilder CreateInvitesView()
        {
            return new InvitesViewBuilder();
        }
    }
}
