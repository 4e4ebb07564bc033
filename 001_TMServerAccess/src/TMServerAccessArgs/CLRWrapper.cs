/*
 * Read-only EventArgs types that carry call, identity, login and forwarding data. Each one copies
 * its constructor arguments into private fields and exposes them only through getters, so values
 * never change after construction. Telephony declares one event for most of these types, raises
 * each through a protected method, forwards two requests to Module1, and on dispose frees its
 * GCHandle and resets Module1.g_pCBTelephony.
 */
using System;
using System.Runtime.InteropServices;

namespace TMServerAccessArgs
{
    /// <summary>
    /// Immutable: there are no setters, so a handler cannot alter the values seen by later handlers
    /// of the same event.
    /// </summary>
    public class ProtocolDataArgs : EventArgs
    {
        public uint dwStart
        {
            get { return m_dwStart; }
        }
        public uint dwEnd
        {
            get { return m_dwEnd; }
        }
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public string strNumber
        {
            get { return m_strNumber; }
        }
        public bool bSuccess
        {
            get { return m_bSuccess; }
        }
        public bool bInbound
        {
            get { return m_bInbound; }
        }
        public string strAddress
        {
            get { return m_strAddress; }
        }
        /// <summary>
        /// Arguments map by position: dw1 to dwStart, dw2 to dwEnd, str1 to strDevice, str2 to
        /// strNumber, b1 to bSuccess, b2 to bInbound, str3 to strAddress. Because the types repeat,
        /// swapping two strings or two bools still compiles.
        /// </summary>
        public ProtocolDataArgs(uint dw1, uint dw2, string str1, string str2, bool b1, bool b2, string str3)
        {
            m_dwStart = dw1;
            m_dwEnd = dw2;
            m_strDevice = str1;
            m_strNumber = str2;
            m_bSuccess = b1;
            m_bInbound = b2;
            m_strAddress = str3;
        }
        uint m_dwStart;
        uint m_dwEnd;
        string m_strDevice;
        string m_strNumber;
        bool m_bSuccess;
        bool m_bInbound;
        string m_strAddress;
    }

    public class IdentityArgs : EventArgs
    {
        public uint dwCallID
        {
            get { return m_dwCallID; }
        }
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public string strNumber
        {
            get { return m_strNumber; }
        }
        /// <summary>
        /// Example: new IdentityArgs(7, "200", "555") gives dwCallID 7, strDevice "200" and
        /// strNumber "555".
        /// </summary>
        public IdentityArgs(uint dw1, string str1, string str2)
        {
            m_dwCallID = dw1;
            m_strDevice = str1;
            m_strNumber = str2;
        }

        uint m_dwCallID;
        string m_strDevice;
        string m_strNumber;
    }
    public class UserToDatabaseArgs : EventArgs
    {
        public uint dwCommand
        {
            get { return m_dwCommand; }
        }
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public string strMessage
        {
            get { return m_strMessage; }
        }
        /// <summary>
        /// dw1 becomes dwCommand, str1 becomes strDevice and str2 becomes strMessage.
        /// </summary>
        public UserToDatabaseArgs(uint dw1, string str1, string str2)
        {
            m_dwCommand = dw1;
            m_strDevice = str1;
            m_strMessage = str2;
        }
        uint m_dwCommand;
        string m_strDevice;
        string m_strMessage;
    }
    public class CallNumberArgs : EventArgs
    {
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public uint dwCallID
        {
            get { return m_dwCallID; }
        }
        public string strNumber
        {
            get { return m_strNumber; }
        }
        /// <summary>
        /// The order is string, uint, string, unlike IdentityArgs (uint, string, string), even
        /// though both carry a device, a call ID and a number.
        /// </summary>
        public CallNumberArgs(string str1, uint dw1, string str2)
        {
            m_strDevice = str1;
            m_dwCallID = dw1;
            m_strNumber = str2;
        }

        string m_strDevice;
        uint m_dwCallID;
        string m_strNumber;
    }

    public class CallStateArgs : EventArgs
    {
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public uint dwState
        {
            get { return m_dwState; }
        }
        public uint dwCallID
        {
            get { return m_dwCallID; }
        }
        /// <summary>
        /// Both uints share one type: dw1 is the state and dw2 is the call ID, so new
        /// CallStateArgs("100", 3, 7) gives dwState 3 and dwCallID 7.
        /// </summary>
        public CallStateArgs(string str1, uint dw1, uint dw2)
        {
            m_strDevice = str1;
            m_dwState = dw1;
            m_dwCallID = dw2;
        }

        string m_strDevice;
        uint m_dwState;
        uint m_dwCallID;
    }

    public class NewCallArgs : EventArgs
    {
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public uint dwCallID
        {
            get { return m_dwCallID; }
        }
        public bool bInbound
        {
            get { return m_bInbound; }
        }
        public uint dwStart
        {
            get { return m_dwStart; }
        }
        public string strNumber
        {
            get { return m_strNumber; }
        }
        /// <summary>
        /// dw1 becomes dwCallID and dw2 becomes dwStart; passing them the other way round compiles
        /// but swaps the values.
        /// </summary>
        public NewCallArgs(string str1, uint dw1, bool b1, uint dw2, string str2)
        {
            m_strDevice = str1;
            m_dwCallID = dw1;
            m_bInbound = b1;
            m_dwStart = dw2;
            m_strNumber = str2;
        }
        string m_strDevice;
        uint m_dwCallID;
        bool m_bInbound;
        uint m_dwStart;
        string m_strNumber;
    }

    public class LoginDataArgs : EventArgs
    {
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public string strName
        {
            get { return m_strName; }
        }
        public bool bLogin
        {
            get { return m_bLogin; }
        }
        /// <summary>
        /// str1 becomes strDevice, str2 becomes strName and b1 becomes bLogin.
        /// </summary>
        public LoginDataArgs(string str1, string str2, bool b1)
        {
            m_strDevice = str1;
            m_strName = str2;
            m_bLogin = b1;
        }
        string m_strDevice;
        string m_strName;
        bool m_bLogin;
    }

    public class ForwardingStateArgs : EventArgs
    {
        public string strDevice
        {
            get { return m_strDevice; }
        }
        public bool bSet
        {
            get { return m_bSet; }
        }
        public string strTarget
        {
            get { return m_strTarget; }
        }
        /// <summary>
        /// str1 becomes strDevice, b1 becomes bSet and str2 becomes strTarget.
        /// </summary>
        public ForwardingStateArgs(string str1, bool b1, string str2)
        {
            m_strDevice = str1;
            m_bSet = b1;
            m_strTarget = str2;
        }
        string m_strDevice;
        bool m_bSet;
        string m_strTarget;
    }
}

namespace TMServerAccess
{
    /// <summary>
    /// Raises six call-related events and forwards the requests for call states and login lines to
    /// Module1.
    /// </summary>
    public class Telephony : IDisposable
    {
        static Telephony m_This;

        GCHandle m_hGC;

        private void ReleaseCallbackHandle()
        {
            if (!m_hGC.IsAllocated)
                return;     // disposed already; the slot may now hold a newer instance's callback
            // Reset before Free, so the slot is cleared while the handle is still allocated.
            Module1.g_pCBTelephony = 0;
            m_hGC.Free();
        }

        /// <summary>
        /// Forwards the request to Module1 and returns nothing to the caller.
        /// </summary>
        public void SendAllUserCallStates()
        {
            Module1.CTI_GetAllUserCallStates();
        }

        public void SendPBXLoginLines()
        {
            Module1.CTI_GetPBXLoginLines();
        }

        public virtual event EventHandler<TMServerAccessArgs.ProtocolDataArgs> OnProtocolData;
        protected virtual void raise_OnProtocolData(object sender, TMServerAccessArgs.ProtocolDataArgs e)
        {
            // Local copy, so an unsubscribe on another thread cannot null the delegate between the
            // check and the call.
            EventHandler<TMServerAccessArgs.ProtocolDataArgs> Handler = OnProtocolData;
            if (Handler != null)
            {
                Handler(sender, e);
            }
        }

        public virtual event EventHandler<TMServerAccessArgs.IdentityArgs> OnIdentity;
        protected virtual void raise_OnIdentity(object sender, TMServerAccessArgs.IdentityArgs e)
        {
            EventHandler<TMServerAccessArgs.IdentityArgs> Handler = OnIdentity;
            if (Handler != null)
            {
                Handler(sender, e);
            }
        }

        public virtual event EventHandler<TMServerAccessArgs.CallNumberArgs> OnCallNumber;
        protected virtual void raise_OnCallNumber(object sender, TMServerAccessArgs.CallNumberArgs e)
        {
            EventHandler<TMServerAccessArgs.CallNumberArgs> Handler = OnCallNumber;
            if (Handler != null)
            {
                Handler(sender, e);
            }
        }

        public virtual event EventHandler<TMServerAccessArgs.CallStateArgs> OnCallState;
        protected virtual void raise_OnCallState(object sender, TMServerAccessArgs.CallStateArgs e)
        {
            EventHandler<TMServerAccessArgs.CallStateArgs> Handler = OnCallState;
            if (Handler != null)
            {
                Handler(sender, e);
            }
        }

        public virtual event EventHandler<TMServerAccessArgs.NewCallArgs> OnNewCall;
        protected virtual void raise_OnNewCall(object sender, TMServerAccessArgs.NewCallArgs e)
        {
            EventHandler<TMServerAccessArgs.NewCallArgs> Handler = OnNewCall;
            if (Handler != null)
            {
                Handler(sender, e);
            }
        }

        public virtual event EventHandler<TMServerAccessArgs.ForwardingStateArgs> OnForwardingState;
        protected virtual void raise_OnForwardingState(object sender, TMServerAccessArgs.ForwardingStateArgs e)
        {
            EventHandler<TMServerAccessArgs.ForwardingStateArgs> Handler = OnForwardingState;
            if (Handler != null)
            {
                Handler(sender, e);
            }
        }

        /// <summary>
        /// Only the disposing path frees the handle; with false nothing happens.
        /// </summary>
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
