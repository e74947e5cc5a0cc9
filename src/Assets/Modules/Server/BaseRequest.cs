/*
 * Describes a queued download for RequestsManager as a URL plus a Handle method that receives the
 * result. CustomRequest implements it by passing the result to a callback given at construction.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Modules.Server
{
    public abstract class BaseRequest
    {
        public abstract string Url { get; }
        public abstract void Handle(RequestResult result);
    }

    public class CustomRequest : BaseRequest
    {
        private Action<RequestResult> _callback;

        public CustomRequest(string url, Action<RequestResult> callback)
        {
            Url = url;
            _callback = callback;
        }

        public override string Url { get; }

        public override void Handle(RequestResult result)
        {
            _callback(result);
        }
    }
}
