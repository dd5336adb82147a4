/*
 * Wraps a non-generic Queue so that enqueue, dequeue and count each lock its SyncRoot, letting
 * several threads share one queue of requests.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace valvivex.it.AIS.Connector.Model
{
    public class AISRequestQueue
    {
        private Queue _queue = new Queue();

        public void Enqueue(AISrequest item)
        {
            lock (_queue.SyncRoot)
            {
                _queue.Enqueue(item);
            }
        }

        public AISrequest Dequeue()
        {
            try
            {
                lock (_queue.SyncRoot)
                {
                    return (AISrequest)_queue.Dequeue();
                }
            }
            catch (Exception)
            {
                // Dequeue on an empty queue throws, and that exception is turned into null here,
                // so callers should test the result for null.
                return null;
            }
        }
        public int Count
        {
            get
            { lock (_queue.SyncRoot) {
                    return _queue.Count;
                }
            }
        }
    }
}
