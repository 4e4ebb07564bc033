/*
 * Wraps a telephony client as a disposable object. Its properties read and write state through
 * paired Get and Set methods on every access, and its typed events are backed by private delegate
 * fields. Native notifications enter at the static EvCallbackProc, which passes only message 1045
 * on to TranslateNetworkMessage, and the protected raise_ methods invoke whatever handlers are
 * subscribed at that moment. Event add and remove accessors are synchronized on the instance, so
 * concurrent subscriptions do not lose each other's updates. Disposal clears the static
 * Module1.g_pCBTelephony pointer before it frees the GCHandle in m_hGC, and the handle's allocated
 * state guards against repeat disposal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TMClientAccessArgs;

namespace TMClientAccess
{
    public partial class Telephony : IDisposable
    {
        /// <summary>
        /// Clears the static callback pointer before freeing the handle, so the native side stops
        /// seeing this instance before its pinning handle goes away. A second disposal finds the
        /// handle freed already and leaves the pointer, which may belong to a newer instance, alone.
        /// </summary>
        private unsafe void Cleanup()
        {if (!m_hGC.IsAllocated) return;Module1.g_pCBTelephony = 0L;m_hGC.Free();GC.KeepAlive(this);}
        
        /// <summary>
        /// Backing field for OnCallState. Like the other m_On fields below, it holds a multicast
        /// delegate that is null while no handler is subscribed. Delegates are immutable, so the
        /// field is only ever replaced and never changed in place, and a copy taken by a raise_
        /// method stays valid.
        /// </summary>
        private EventHandler<CallStateArgs> m_OnCallState;

        private EventHandler<CallNumberArgs> m_OnCallNumber;

        private EventHandler<ProtocolDataArgs> m_OnProtocolData;

        private EventHandler<GroupMemberArgs> m_OnGroupMember;

        private EventHandler<SendUserStateArgs>m_OnSendUserState;

        private EventHandler<SendAddressArgs> m_OnSendAddress;

        private EventHandler<ObjectOfRedirectArgs> m_OnObjectOfRedirect;

        private EventHandler<ConfNotifyArgs> m_OnConfNotify;

        private EventHandler<IdentityArgs> m_OnIdentity;

        private EventHandler<CallReminderArgs> m_OnCallReminder;

        private EventHandler<ForwardingStateArgs> m_OnForwardingState;

        private EventHandler<AcdCancelClientArgs> m_OnAcdCancelClient;

        private EventHandler<TransferPendInfoArgs>m_OnTransferPendInfo;

        /// <summary>
        /// Static, so one reference is shared by every Telephony instance rather than held per
        /// object.
        /// </summary>
        private static Telephony m_This;

        /// <summary>
        /// Each read calls GetLastDialedNumber afresh and nothing is cached here, so two reads in a
        /// row can return different strings if the underlying state changes between them.
        /// </summary>
        public string LastDialedNumber
        {
            get
            {
                return GetLastDialedNumber();
            }
        }

        /// <summary>
        /// Like LastDialedNumber, this is read-only with no setter, so the destination cannot be
        /// changed through this property.
        /// </summary>
        public string ForwardingDest
        {
            get
            {
                return GetForwardingDest();
            }
        }

        public bool ForwardingState
        {
            // The U1 attribute declares the returned bool as a single byte when it is marshalled
            // to native code, instead of the default four-byte Win32 BOOL.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return GetForwardingState();
            }
        }

        /// <summary>
        /// Both accessors pass straight through to GetUserCallInfo and SetUserCallInfo. The setter
        /// does no range check of its own, so any 32-bit unsigned value reaches SetUserCallInfo
        /// unchanged.
        /// </summary>
        public uint UserCallInfo
        {
            get
            {
                return GetUserCallInfo();
            }
            set
            {
                SetUserCallInfo(value);
            }
        }

        /// <summary>
        /// This property and the three key properties after it use the same pass-through pattern.
        /// Reading a value right after setting it returns whatever the matching Get method reports,
        /// and nothing here forces that to equal the value written.
        /// </summary>
        public uint DialKey
        {
            get
            {
                return GetDialKey();
            }
            set
            {
                SetDialKey(value);
            }
        }

        public uint DropKey
        {
            get
            {
                return GetDropKey();
            }
            set
            {
                SetDropKey(value);
            }
        }

        public uint DialSpecialKey
        {
            get
            {
                return GetDialSpecialKey();
            }
            set
            {
                SetDialSpecialKey(value);
            }
        }

        public uint DropSpecialKey
        {
            get
            {
                return GetDropSpecialKey();
            }
            set
            {
                SetDropSpecialKey(value);
            }
        }

        /// <summary>
        /// The getter result and the setter argument are both marked as one-byte booleans, matching
        /// ForwardingState, so the value crosses into native code as a single byte in both
        /// directions.
        /// </summary>
        public bool PrivateState
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return GetPrivateState();
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                SetPrivateState(value);
            }
        }

        public virtual event EventHandler<CallStateArgs> OnCallState
        {
            // Synchronized locks on the instance for the whole accessor, so a concurrent add and
            // remove cannot both read the old list and overwrite each other's result.
            // Delegate.Combine with a null value returns the existing list, so subscribing null
            // changes nothing.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnCallState = (EventHandler<CallStateArgs>)Delegate.Combine(m_OnCallState, value);
            // KeepAlive holds this object reachable until the accessor has stored the new list.
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnCallState = (EventHandler<CallStateArgs>)Delegate.Remove(m_OnCallState, value);
            GC.KeepAlive(this);}
        }
        
        /// <summary>
        /// The field is copied to a local before the null check, so an unsubscribe on another
        /// thread between the check and the call cannot make the call hit null. A handler that
        /// throws stops the remaining handlers in the list, and the exception reaches the caller of
        /// raise_OnCallState.
        /// </summary>
        [SpecialName]
        protected virtual void raise_OnCallState(object sender, CallStateArgs e)
        {var handler=m_OnCallState;if(handler!=null){handler(sender, e);}}
        
        /// <summary>
        /// OnCallNumber and every event after it repeat the OnCallState accessor and raise_ pattern
        /// exactly, differing only in argument type and backing field.
        /// </summary>
        public virtual event EventHandler<CallNumberArgs> OnCallNumber
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnCallNumber = (EventHandler<CallNumberArgs>)Delegate.Combine(m_OnCallNumber, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnCallNumber = (EventHandler<CallNumberArgs>)Delegate.Remove(m_OnCallNumber, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnCallNumber(object sender, CallNumberArgs e)
        {var handler=m_OnCallNumber;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<ProtocolDataArgs> OnProtocolData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnProtocolData = (EventHandler<ProtocolDataArgs>)Delegate.Combine(m_OnProtocolData, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnProtocolData = (EventHandler<ProtocolDataArgs>)Delegate.Remove(m_OnProtocolData, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnProtocolData(object sender, ProtocolDataArgs e)
        {var handler=m_OnProtocolData;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<GroupMemberArgs> OnGroupMember
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnGroupMember = (EventHandler<GroupMemberArgs>)Delegate.Combine(m_OnGroupMember, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnGroupMember = (EventHandler<GroupMemberArgs>)Delegate.Remove(m_OnGroupMember, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnGroupMember(object sender, GroupMemberArgs e)
        {var handler=m_OnGroupMember;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<SendUserStateArgs> OnSendUserState
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnSendUserState = (EventHandler<SendUserStateArgs>)Delegate.Combine(m_OnSendUserState, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnSendUserState = (EventHandler<SendUserStateArgs>)Delegate.Remove(m_OnSendUserState, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnSendUserState(object sender, SendUserStateArgs e)
        {var handler=m_OnSendUserState;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<SendAddressArgs> OnSendAddress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnSendAddress = (EventHandler<SendAddressArgs>)Delegate.Combine(m_OnSendAddress, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnSendAddress = (EventHandler<SendAddressArgs>)Delegate.Remove(m_OnSendAddress, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnSendAddress(object sender, SendAddressArgs e)
        {var handler=m_OnSendAddress;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<ObjectOfRedirectArgs> OnObjectOfRedirect
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnObjectOfRedirect = (EventHandler<ObjectOfRedirectArgs>)Delegate.Combine(m_OnObjectOfRedirect, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnObjectOfRedirect = (EventHandler<ObjectOfRedirectArgs>)Delegate.Remove(m_OnObjectOfRedirect, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnObjectOfRedirect(object sender, ObjectOfRedirectArgs e)
        {var handler=m_OnObjectOfRedirect;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<ConfNotifyArgs> OnConfNotify
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnConfNotify = (EventHandler<ConfNotifyArgs>)Delegate.Combine(m_OnConfNotify, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnConfNotify = (EventHandler<ConfNotifyArgs>)Delegate.Remove(m_OnConfNotify, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnConfNotify(object sender, ConfNotifyArgs e)
        {var handler=m_OnConfNotify;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<IdentityArgs> OnIdentity
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnIdentity = (EventHandler<IdentityArgs>)Delegate.Combine(m_OnIdentity, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnIdentity = (EventHandler<IdentityArgs>)Delegate.Remove(m_OnIdentity, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnIdentity(object sender, IdentityArgs e)
        {var handler=m_OnIdentity;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<CallReminderArgs> OnCallReminder
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnCallReminder = (EventHandler<CallReminderArgs>)Delegate.Combine(m_OnCallReminder, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnCallReminder = (EventHandler<CallReminderArgs>)Delegate.Remove(m_OnCallReminder, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnCallReminder(object sender, CallReminderArgs e)
        {var handler=m_OnCallReminder;if(handler!=null){handler(sender, e);}}

        public virtual event EventHandler<ForwardingStateArgs> OnForwardingState
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnForwardingState = (EventHandler<ForwardingStateArgs>)Delegate.Combine(m_OnForwardingState, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnForwardingState = (EventHandler<ForwardingStateArgs>)Delegate.Remove(m_OnForwardingState, value);
            GC.KeepAlive(this);}
        }

        [SpecialName]
        protected virtual void raise_OnForwardingState(object sender, ForwardingStateArgs e)
        {var handler=m_OnForwardingState;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<AcdCancelClientArgs> OnAcdCancelClient
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnAcdCancelClient = (EventHandler<AcdCancelClientArgs>)Delegate.Combine(m_OnAcdCancelClient, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnAcdCancelClient = (EventHandler<AcdCancelClientArgs>)Delegate.Remove(m_OnAcdCancelClient, value);
            GC.KeepAlive(this);}
        }
        
        [SpecialName]
        protected virtual void raise_OnAcdCancelClient(object sender, AcdCancelClientArgs e)
        {var handler=m_OnAcdCancelClient;if(handler!=null){handler(sender, e);}}
        
        public virtual event EventHandler<TransferPendInfoArgs> OnTransferPendInfo
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{m_OnTransferPendInfo = (EventHandler<TransferPendInfoArgs>)Delegate.Combine(m_OnTransferPendInfo, value);
            GC.KeepAlive(this);}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{m_OnTransferPendInfo = (EventHandler<TransferPendInfoArgs>)Delegate.Remove(m_OnTransferPendInfo, value);
            GC.KeepAlive(this);}
        }
        
        /// <summary>
        /// Like the other raise_ methods, this one is protected and virtual, so a subclass can
        /// override it and call the base method to reach the subscribers.
        /// </summary>
        [SpecialName]
        protected virtual void raise_OnTransferPendInfo(object sender, TransferPendInfoArgs e)
        {var handler=m_OnTransferPendInfo;if(handler!=null){handler(sender, e);}}

        /// <summary>
        /// Native event entry point. Only message 1045 is acted on, and only lParam is passed on to
        /// TranslateNetworkMessage; every other message id and wParam are ignored without any error.
        /// </summary>
        private static unsafe void EvCallbackProc(uint uMsg, ulong wParam, long lParam)
        { if (uMsg == 1045) TranslateNetworkMessage(lParam); }

        /// <summary>
        /// Its IsAllocated state doubles as the disposed flag: Cleanup returns early once it is
        /// false. A default GCHandle starts out not allocated, so disposing an instance whose
        /// handle was never allocated does nothing.
        /// </summary>
        private GCHandle m_hGC;

        /// <summary>
        /// Cleanup runs only when disposing is true, so a call with false releases nothing and leaves
        /// the static callback pointer and the handle as they were.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {if (disposing)Cleanup();}

        /// <summary>
        /// Calls Dispose(true) so Cleanup runs, then SuppressFinalize so the runtime does not
        /// finalize this object afterwards. The trailing KeepAlive keeps the instance reachable
        /// until both calls have finished. Calling this twice is harmless because Cleanup checks
        /// the handle first.
        /// </summary>
        public void Dispose()
        {Dispose(true);GC.SuppressFinalize(this);GC.KeepAlive(this);}
    }
}
