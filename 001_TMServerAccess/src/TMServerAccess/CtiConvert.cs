/*
 * Two disposable types. CtiConvert frees its GCHandle and resets Module1.g_pCBCtiConvert. PBXInfo
 * reads the license count and service status from Module1 and raises OnLoginData with
 * LoginDataArgs.
 */
using System;
using System.Runtime.InteropServices;

namespace TMServerAccess
{
    public class CtiConvert : IDisposable
    {
        static CtiConvert m_This;

        GCHandle m_hGC;

        private void ReleaseCallbackHandle()
        {
            if (!m_hGC.IsAllocated)
                return;     // disposed already; the slot may now hold a newer instance's callback
            // Clears the shared slot before freeing the handle.
            Module1.g_pCBCtiConvert = 0;
            m_hGC.Free();
        }

        private static unsafe void EvCallbackProc(uint APMIdentifr, void* APMData)
        {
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
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class PBXInfo : IDisposable
    {
        static PBXInfo m_This;

        GCHandle m_hGC;

        public PBXInfo()
        {
            // The static field holds the most recently constructed instance; each new PBXInfo
            // replaces the previous one.
            m_This = this;
        }

        private void ReleaseCallbackHandle()
        {
        }

        public int LicenseCount
        {
            // Not cached: each read calls Module1 again, so two reads can differ.
            get { return Module1.CTI_GetLicenseCount(); }
        }

        public uint TMServiceStatus
        {
            get { return Module1.CTI_GetTMServiceStatus(); }
        }


        public virtual event EventHandler<TMServerAccessArgs.LoginDataArgs> OnLoginData;
        protected virtual void raise_OnLoginData(object sender, TMServerAccessArgs.LoginDataArgs e)
        {
            // The local copy guards against the delegate becoming null after the check if the last
            // handler unsubscribes.
            EventHandler<TMServerAccessArgs.LoginDataArgs> Handler = OnLoginData;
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
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
