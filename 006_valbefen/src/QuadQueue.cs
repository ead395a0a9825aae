using System;
using System.Collections.Generic;
using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// Plugin requests to come to the front (CQuadEnvironment onTopEnqueue). dequeue hands out the
    /// highest priority first, the oldest of equal priority first; a request whose lease (seconds)
    /// has run out is dropped by checkLease. Called from the UI, timer and plugin threads.
    /// </summary>
    class QuadQueue
    {
        private class QuadRequest
        {
            internal IQuadContent myInstance;
            internal int myPriority;
            internal int myPos;
            internal DateTime myEnd;
        }

        private List<QuadRequest> myList = new List<QuadRequest>();

        public int count
        {
            get { lock (myList) { return myList.Count; } }
        }

        public void enqueue(IQuadContent _instance, int _priority, int _lease, int _pos)
        {
            QuadRequest item = new QuadRequest();
            item.myInstance = _instance;
            item.myPriority = _priority;
            item.myPos = _pos;
            item.myEnd = DateTime.Now.AddSeconds(_lease);
            lock (myList)
            {
                myList.Add(item);
            }
        }

        public IQuadContent dequeue(out int _pos)
        {
            _pos = 0;
            lock (myList)
            {
                QuadRequest best = null;
                foreach (QuadRequest item in myList)
                {
                    if (best == null || item.myPriority > best.myPriority)
                        best = item;
                }
                if (best == null)
                    return null;
                myList.Remove(best);
                _pos = best.myPos;
                return best.myInstance;
            }
        }

        public void checkLease()
        {
            DateTime now = DateTime.Now;
            lock (myList)
            {
                myList.RemoveAll(item => item.myEnd <= now);
            }
        }
    }
}
