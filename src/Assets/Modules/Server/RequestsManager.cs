/*
 * Runs queued requests one at a time, in the order they were added. AddRequest enqueues and starts
 * the queue if it is idle. When a GetRequest finishes, its handler is called, the entry is removed
 * and the next one starts.
 */
using System.Collections.Generic;

namespace Assets.Modules.Server
{
    public class RequestsManager
    {
        private static RequestsManager _requestsManager;

        private GetRequest _currentRequest;
        private BaseRequest _currentRequestData;
        private Queue<BaseRequest> _requests = new Queue<BaseRequest>();
        
        public static RequestsManager Instance
        {
            get
            {
                if (_requestsManager == null)
                {
                    _requestsManager = new RequestsManager();
                }
                return _requestsManager;
            }
        }

        public void AddRequest(BaseRequest r)
        {
            _requests.Enqueue(r);
            ProcessQueue();
        }

        private void ProcessQueue()
        {
            if (_currentRequest != null)
                return;
                
            if (_requests.Count == 0)
                return;

            // The request stays at the head of the queue while it runs and is removed only after
            // its handler has run.
            var current = _requests.Peek();
            _currentRequestData = current;
            _currentRequest = new GetRequest(current.Url);
            _currentRequest.Done += HandleRequestDone;
            _currentRequest.Perform();
        }

        private void HandleRequestDone(RequestResult obj)
        {
            _currentRequest.Done -= HandleRequestDone;
            // A handler that adds a request only enqueues it, because _currentRequest is still
            // set; the new request starts after this one is cleared.
            _currentRequestData.Handle(obj);
            _requests.Dequeue();
            _currentRequest = null;
            _currentRequestData = null;

            ProcessQueue();
        }
    }
}
