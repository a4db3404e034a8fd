/*
 * Registers the handle with the thread pool with no timeout and not only once, so the callback
 * fires on each signal. Dispose unregisters it.
 */
using System;
using System.Threading;

namespace Agilent.B1500.InterOpModels
{
    /// <summary>
    /// Raises Asserted on a pool thread each time a wait handle is signalled, until disposed.
    /// </summary>
    public class AsyncEvent : IDisposable
    {
        private RegisteredWaitHandle registration;

        public AsyncEvent(WaitHandle handle)
        {
            registration = ThreadPool.RegisterWaitForSingleObject(handle, Signalled, null, Timeout.Infinite, false);
        }

        public event EventHandler Asserted;

        private void Signalled(object state, bool timedOut)
        {
            EventHandler handler = Asserted;
            // Skips raising once Dispose has cleared registration.
            if (handler != null && registration != null) handler(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            if (registration != null)
            {
                registration.Unregister(null);
                registration = null;
            }
        }
    }
}
