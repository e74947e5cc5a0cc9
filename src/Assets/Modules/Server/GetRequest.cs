/*
 * Performs one HTTP GET with UnityWebRequest inside a coroutine run by the shared
 * CoroutineManager, and raises Done once with the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Modules.Server
{
    public class GetRequest
    {
        private readonly string _url;

        public GetRequest(string url)
        {
            _url = url;
        }

        public event Action<RequestResult> Done;

        public void Perform()
        {
            Singleton<CoroutineManager>.Instance.StartCoroutine(DoRequest());
        }

        private IEnumerator DoRequest()
        {
            UnityWebRequest www = UnityWebRequest.Get(_url);
            Debug.Log("Request <" + _url + "> created.");
            
            yield return www.SendWebRequest();
 
            // Success means neither an HTTP error status nor a network error. In that case the
            // body bytes are passed on; otherwise the result carries no data.
            if (!www.isHttpError && !www.isNetworkError) 
            {
                Debug.Log("Request <" + _url + "> sent: success");
                OnDone(new RequestResult(true, www.downloadHandler.data));
            }
            else 
            {
                Debug.Log("Request <" + _url + "> sent with error: " + www.error);
                OnDone(new RequestResult(false, null));
            }
            // Done handlers run before the request is disposed.
            www.Dispose();
        }

        protected virtual void OnDone(RequestResult result)
        {
            // Without subscribers the result is dropped.
            if (Done == null)
                return;
            Done(result);
        }
    }
}
