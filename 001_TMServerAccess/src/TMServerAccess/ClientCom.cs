/*
 * Disposable object that raises OnUserToDatabase with UserToDatabaseArgs. Disposing it frees its
 * GCHandle and resets the shared Module1.g_pCBClientCom slot.
 */
using System;
using System.Runtime.InteropServices;

namespace TMServerAccess
{
    public class ClientCom : IDisposable
    {
        static ClientCom m_This;

        GCHandle m_hGC;

        private void ReleaseCallbackHandle()
        {
            if (!m_hGC.IsAllocated)
                return;     // disposed already; the slot may now hold a newer instance's callback
            // The slot is reset while the handle is still allocated, before Free runs.
            Module1.g_pCBClientCom = 0;
            m_hGC.Free();
        }

        public virtual event EventHandler<TMServerAccessArgs.UserToDatabaseArgs> OnUserToDatabase;
        protected virtual void raise_OnUserToDatabase(object sender, TMServerAccessArgs.UserToDatabaseArgs e)
        {
            // Copies the delegate to a local, so a handler that unsubscribes between the null
            // check and the call cannot cause a null invocation.
            EventHandler<TMServerAccessArgs.UserToDatabaseArgs> Handler = OnUserToDatabase;
            if (Handler != null)
            {
                Handler(sender, e);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseCallbackHandle();
            }
        }

        public void Dispose()
        {
            // A second call frees nothing, because the GCHandle is already freed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    };
}
