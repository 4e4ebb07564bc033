/*++

Module Name:

    ServerAccess.cs

Abstract:

    TM server access
--*/

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

using TMServerAccessArgs;

namespace TMServerAccess
{
	/// <summary>
	/// double folded class as this is required for memory management of the unmanaged callback call
	///
	/// the class handles telephony specific TMServer callbacks
	/// </summary>
	public class Telephony : IDisposable
    {
		#region Class specific constants

		/// <summary>TAPIMaster protocol event</summary>
		private const uint TAPIMASTERPROTOCOL_EVENT = 0x1200B;

		/// <summary>identity event</summary>
		private const uint TREIDENTITY_EVENT = 0x1200D;

		/// <summary>phone number event</summary>
		private const uint PHONENUMBER_EVENT = 0x12001;

		/// <summary>call state event</summary>
		private const uint LINE_CALL_STATE = 0x30002;

		/// <summary>new call event</summary>
		private const uint LINE_NEW_CALL = 0x12018;

		/// <summary>forwarding state event</summary>
		private const uint TREFORWARDINGSTATE_EVENT = 0x12004;

		// offsets into the event data, counted in 32 bit values
		private const int OFFSET_DWGENERAL = 2;
		/// <summary>
		/// Slot 2 is read under three names: the call state for call-state events, the start value
		/// for new-call events, and the set or login flag for forwarding and login events. Its
		/// meaning depends only on the event identifier.
		/// </summary>
		private const int OFFSET_STATE = 2;
		private const int OFFSET_START = 2;
		private const int OFFSET_CALLID = 3;
		/// <summary>
		/// String fields are passed by address. Slot 4 is byte offset 4 * sizeof(int) = 16 from the
		/// start of the event data, and slot 8 is byte offset 32.
		/// </summary>
		private const int OFFSET_SZDEVICE = 4;
		/// <summary>
		/// Slot 6 is read only for new-call events, where any non-zero value means inbound.
		/// </summary>
		private const int OFFSET_INBOUND = 6;
		private const int OFFSET_SZTAPINUMBER = 8;
		private const int OFFSET_SZTARGET = 8;

		// offsets into the protocol event data, counted in 32 bit values
		private const int OFFSET_DWSTART = 2;
		/// <summary>
		/// Protocol records use a layout of their own: start and end in slots 2 and 3, flags in
		/// slot 4, and strings at slots 5, 7 and 17, which are byte offsets 20, 28 and 68.
		/// </summary>
		private const int OFFSET_DWEND = 3;
		private const int OFFSET_DWFLAGS = 4;
		private const int OFFSET_SZPROTOCOLDEVICE = 5;
		private const int OFFSET_SZDBNUMBER = 7;
		private const int OFFSET_SZPROTOCOLADDRESS = 17;

		// flags of the protocol event data
		private const int BIT_RESULT = 0x2;
		/// <summary>
		/// Both bits are tested in the slot-4 flags word. For example, flags 6 give success and
		/// inbound, flags 4 give inbound only, and flags 0 give neither.
		/// </summary>
		private const int BIT_DIRECTION = 0x4;

		#endregion

		#region Class variables

		/// <summary> Telephony </summary>
		private static Telephony m_This;

       /// <summary>
        /// intra lib callback handle
        /// </summary>
        private GCHandle g_hGC;

        #endregion

        #region Events

        /// <summary>The event raised for TAPI communication with the databases.</summary>
		public virtual event EventHandler<ProtocolDataArgs> OnProtocolData;

		/// <summary>The event raised for TM server identity events.</summary>
		public virtual event EventHandler<IdentityArgs> OnIdentity;

		/// <summary>The event raised for TM server phone number.</summary>
		public virtual event EventHandler<CallNumberArgs> OnCallNumber;

		/// <summary>The event raised for TM server call state events.</summary>
		public virtual event EventHandler<CallStateArgs> OnCallState;

		/// <summary>The event raised for new TM server call events.</summary>
		public virtual event EventHandler<NewCallArgs> OnNewCall;

		/// <summary>The event raised for TM server forwarding events.</summary>
		public virtual event EventHandler<ForwardingStateArgs> OnForwardingState;

		/// <summary>raises the OnProtocolData event</summary>
		protected virtual void raise_OnProtocolData(object sender, ProtocolDataArgs e)
		{
			// The delegate is copied to a local first, so a handler removed on another thread
			// between the null check and the call cannot cause a null dereference. With no
			// subscriber the event is dropped. Every raise_ method below uses the same pattern.
			EventHandler<ProtocolDataArgs> handler = OnProtocolData;
			if (handler != null)
			{
				// Subscribers run synchronously on the thread that delivered the native callback,
				// and the callback does not return until they finish.
				handler(sender, e);
			}
		}

		/// <summary>raises the OnIdentity event</summary>
		protected virtual void raise_OnIdentity(object sender, IdentityArgs e)
		{
			EventHandler<IdentityArgs> handler = OnIdentity;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>raises the OnCallNumber event</summary>
		protected virtual void raise_OnCallNumber(object sender, CallNumberArgs e)
		{
			EventHandler<CallNumberArgs> handler = OnCallNumber;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>raises the OnCallState event</summary>
		protected virtual void raise_OnCallState(object sender, CallStateArgs e)
		{
			EventHandler<CallStateArgs> handler = OnCallState;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>raises the OnNewCall event</summary>
		protected virtual void raise_OnNewCall(object sender, NewCallArgs e)
		{
			EventHandler<NewCallArgs> handler = OnNewCall;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>raises the OnForwardingState event</summary>
		protected virtual void raise_OnForwardingState(object sender, ForwardingStateArgs e)
		{
			EventHandler<ForwardingStateArgs> handler = OnForwardingState;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

        #endregion

        #region ConstructionDestruction

        /// <summary>
        /// the ServerAccess library constructor
        /// </summary>
        public unsafe Telephony()
        {
            m_This = this;   // save objects for callback
            TMServerAccessTorleTiaFuncs.g_pCBTelephony = TMServerAccessTorleTiaFuncs.KeepCallback(EvCallbackProc, ref g_hGC);
        }

        void g_Dispose()
        {
            if (!g_hGC.IsAllocated)
                return;     // disposed already; the slot may now hold a newer instance's callback
            // The stored callback pointer is zeroed before the handle is released, so that slot
            // never refers to a callback whose handle has already been freed.
            TMServerAccessTorleTiaFuncs.g_pCBTelephony = 0;
            g_hGC.Free();
        }
        #endregion
        #region Methods

        /// <summary>
		/// used to cause the TMServer to generate all user call states
		/// </summary>
		public void SendAllUserCallStates()
		{
			// This call only issues the request and returns nothing. It neither waits for nor
			// collects the states it causes to be generated.
			TMServerAccessTorleTiaFuncs.CTI_GetAllUserCallStates();
		}

		/// <summary>
		/// used to cause the TMServer to generate all user login lines
		/// </summary>
		public void SendPBXLoginLines()
		{
			// This only issues the request. In this library, PBXInfo.OnLoginData is the only
			// event that carries login-line data.
			TMServerAccessTorleTiaFuncs.CTI_GetPBXLoginLines();
		}

		#endregion

	#region EventCallbackProcedure (unmanaged callback!)

		// this is our unmanaged callback procedure (from the C++ callback!)

		/// <summary>
		/// unmanaged callback method, which is registered in TAPIMaster, and gets called when there is a
		/// notification from tapi to TAPIMaster
		///
		/// handles all notifications from TMServer
		/// </summary>
		/// <param name="APMIdentifr">identifier of the TMServer event</param>
		/// <param name="APMData">A unmanaged pointer to data send from the TMServer</param>
		static unsafe void EvCallbackProc(uint APMIdentifr, void* APMData)
		{
			// Dispatch uses the event identifier alone, and identifiers without a case are
			// ignored. APMData must point at a block laid out for that identifier, because every
			// field is read at a fixed offset.
			switch (APMIdentifr)
			{
				case TAPIMASTERPROTOCOL_EVENT:
				{
					//
					// received information about tapi communication (with the
					// databases)
					//
					var dwStart = *((int*) APMData + OFFSET_DWSTART);
					var dwEnd = *((int*) APMData + OFFSET_DWEND);
					var strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZPROTOCOLDEVICE * sizeof(int));
					var strNumber = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDBNUMBER * sizeof(int));
					// Flags are reduced to booleans by masking, and all other bits in slot 4 are
					// ignored.
					var bSuccess = (*((int*) APMData + OFFSET_DWFLAGS) &
								   BIT_RESULT) != 0;
					var bInbound = (*((int*) APMData + OFFSET_DWFLAGS) &
								   BIT_DIRECTION) != 0;
					var strAddress = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZPROTOCOLADDRESS * sizeof(int));

					// Slots are read as signed 32-bit values and then cast to uint, so a raw value
					// of -1 reaches the args as 4294967295.
					ProtocolDataArgs data = new ProtocolDataArgs((uint) dwStart, (uint) dwEnd, strDevice, strNumber, bSuccess, bInbound, strAddress);

					// The callback is static, so it reaches the instance through m_This. That
					// field must refer to a live Telephony before any event arrives, and the same
					// instance is passed as the event sender.
					Telephony telephony = m_This;
					telephony.raise_OnProtocolData(telephony, data);

					break;
				}

				case TREIDENTITY_EVENT:
				{
					//
					// received user identity information
					//
					uint dwCallID = (uint) (*((int*) APMData + OFFSET_CALLID));
					// Identity and phone-number events read call id, device and number from the
					// same slots (3, 4 and 8). They differ only in the argument order their args
					// classes expect.
					string strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDEVICE * sizeof(int));
					string strNumber = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZTAPINUMBER * sizeof(int));

					IdentityArgs data = new IdentityArgs(dwCallID, strDevice, strNumber);

					Telephony telephony = m_This;
					telephony.raise_OnIdentity(telephony, data);

					break;
				}

				case PHONENUMBER_EVENT:
				{
					//
					// received phone number information
					//
					string strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDEVICE * sizeof(int));
					uint dwCallID = (uint) (*((int*) APMData + OFFSET_CALLID));
					string strNumber = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZTAPINUMBER * sizeof(int));

					CallNumberArgs data = new CallNumberArgs(strDevice, dwCallID, strNumber);

					Telephony telephony = m_This;
					telephony.raise_OnCallNumber(telephony, data);

					break;
				}

				case LINE_CALL_STATE:
				{
					//
					// received a call state event
					//
					string strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDEVICE * sizeof(int));
					// Here slot 2 is taken as the call state, whereas in the protocol record slot
					// 2 is the start value.
					uint dwState = (uint) (*((int*) APMData + OFFSET_STATE));
					uint dwCallID = (uint) (*((int*) APMData + OFFSET_CALLID));

					CallStateArgs data = new CallStateArgs(strDevice, dwState, dwCallID);

					Telephony telephony = m_This;
					telephony.raise_OnCallState(telephony, data);

					break;
				}

				case LINE_NEW_CALL:
				{
					//
					// received a new call event
					//
					string strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDEVICE * sizeof(int));
					uint dwCallID = (uint) (*((int*) APMData + OFFSET_CALLID));
					// Any non-zero value in slot 6 counts as inbound; for example, both 1 and -1
					// give true.
					bool bInbound = (*((int*) APMData + OFFSET_INBOUND)) != 0;
					// The start value comes from slot 2, the same slot that carries the state in
					// call-state events, and the call id comes from slot 3.
					uint dwStart = (uint) (*((int*) APMData + OFFSET_START));
					string strNumber = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZTAPINUMBER * sizeof(int));

					NewCallArgs data = new NewCallArgs(strDevice, dwCallID, bInbound, dwStart, strNumber);

					Telephony telephony = m_This;
					telephony.raise_OnNewCall(telephony, data);

					break;
				}

				case TREFORWARDINGSTATE_EVENT:
				{
					//
					// received a forwarding event
					//
					string strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDEVICE * sizeof(int));
					// Forwarding is reported as set when slot 2 is non-zero. The target string
					// sits at byte offset 32, the same offset the number string uses in the other
					// event types.
					bool bSet = (*((int*) APMData + OFFSET_DWGENERAL)) != 0;
					string strTarget = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZTARGET * sizeof(int));

					ForwardingStateArgs data = new ForwardingStateArgs(strDevice, bSet, strTarget);

					Telephony telephony = m_This;
					telephony.raise_OnForwardingState(telephony, data);

					break;
				}

			} // switch

		}

	#endregion

		#region Dispose
		/// <summary>
		/// Cleanup runs only on an explicit Dispose. The class defines no finalizer, so the false
		/// branch is never reached from within this class.
		/// </summary>
		protected virtual void Dispose(bool disposing)
        {
            if (disposing) 
            {
                g_Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // "Suppress" the CLR finalizer since for this object there is nothing to cleanup
            // when the garbage collector kicks in, Hence saving CLR from useless job ((( :-) 
            GC.SuppressFinalize(this);
        }
        #endregion
    } // Telephony

	/// <summary>
	/// double folded class as this is required for memory management of the unmanaged callback call
	///
	/// the class handles client communication specific TMServer callbacks
	/// </summary>
	public class ClientCom : IDisposable
	{
		#region Class specific constants

		/// <summary>user to database event</summary>
		private const uint USERTODATABASE_EVENT = 0x13007;

		// offsets into the event data, counted in 32 bit values
		private const int OFFSET_DWCOMMAND = 3;
		/// <summary>
		/// The command, device and message are read from slots 3, 4 and 8, which are byte offsets
		/// 12, 16 and 32.
		/// </summary>
		private const int OFFSET_SZDEVICE = 4;
		private const int OFFSET_SZMESSAGE = 8;

		#endregion

		#region Class variables

		/// <summary> ClientCom </summary>
		private static ClientCom m_This;

		/// <summary>
		/// intra lib callback handle
		/// </summary>
		private GCHandle g_hGC;

        #endregion

        #region Events

        /// <summary>The event raised for TM server user action to database actions.</summary>
		public virtual event EventHandler<UserToDatabaseArgs> OnUserToDatabase;

		/// <summary>raises the OnUserToDatabase event</summary>
		protected virtual void raise_OnUserToDatabase(object sender, UserToDatabaseArgs e)
		{
			EventHandler<UserToDatabaseArgs> handler = OnUserToDatabase;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

        #endregion

        #region ConstructionDestruction

        /// <summary>
        /// the ServerAccess library constructor
        /// </summary>
        public unsafe ClientCom()
        {
            m_This = this;   // save objects for callback
            TMServerAccessTorleTiaFuncs.g_pCBClientCom = TMServerAccessTorleTiaFuncs.KeepCallback(EvCallbackProc, ref g_hGC);
        }

        void g_Dispose()
        {
            if (!g_hGC.IsAllocated)
                return;     // disposed already; the slot may now hold a newer instance's callback
            // As in Telephony, the client-communication callback slot is cleared first and the
            // handle is freed afterwards.
            TMServerAccessTorleTiaFuncs.g_pCBClientCom = 0;
            g_hGC.Free();
        }
        #endregion

	#region EventCallbackProcedure (unmanaged callback!)

		// this is our unmanaged callback procedure (from the C++ callback!)

		/// <summary>
		/// unmanaged callback method, which is registered in TAPIMaster, and gets called when there is a
		/// notification from tapi to TAPIMaster
		///
		/// handles all notifications from TMServer
		/// </summary>
		/// <param name="APMIdentifr">identifier of the TMServer event</param>
		/// <param name="APMData">A unmanaged pointer to data send from the TMServer</param>
		static unsafe void EvCallbackProc(uint APMIdentifr, void* APMData)
		{
			// Only the user-to-database identifier is handled, and every other identifier is
			// ignored.
			switch (APMIdentifr)
			{
				case USERTODATABASE_EVENT:
				{
					//
					// received a user to database event
					//
					int dwCommand = *((int*) APMData + OFFSET_DWCOMMAND);
					string strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDEVICE * sizeof(int));
					string strMessage = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZMESSAGE * sizeof(int));

					// The signed command is cast to uint, so a negative raw value such as -2
					// becomes 4294967294.
					UserToDatabaseArgs data = new UserToDatabaseArgs((uint) dwCommand, strDevice, strMessage);

					// m_This must already refer to the ClientCom instance that holds the
					// subscribers, because the static callback has no other way to reach it.
					ClientCom clientCom = m_This;
					clientCom.raise_OnUserToDatabase(clientCom, data);

					break;
				}
			}

		}

	#endregion

		#region Dispose
		protected virtual void Dispose(bool disposing)
        {
            if (disposing) 
            {
                g_Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // "Suppress" the CLR finalizer since for this object there is nothing to cleanup
            // when the garbage collector kicks in, Hence saving CLR from useless job ((( :-) 
            GC.SuppressFinalize(this);
        }
        #endregion
    } // ClientCom

	/// <summary>
	/// double folded class as this is required for memory management of the unmanaged callback call
	///
	/// the class handles conversion specific TMServer callbacks
	/// </summary>
	public class CtiConvert : IDisposable
	{
		#region Class variables

		/// <summary> CtiConvert </summary>
		private static CtiConvert m_This;

		/// <summary>
		/// intra lib callback handle
		/// </summary>
		private GCHandle g_hGC;

        #endregion
        #region ConstructionDestruction

        /// <summary>
        /// the ServerAccess library constructor
        /// </summary>
        public unsafe CtiConvert()
        {
            m_This = this;   // save objects for callback
            TMServerAccessTorleTiaFuncs.g_pCBCtiConvert = TMServerAccessTorleTiaFuncs.KeepCallback(EvCallbackProc, ref g_hGC);
        }

        void g_Dispose()
        {
            if (!g_hGC.IsAllocated)
                return;     // disposed already; the slot may now hold a newer instance's callback
            // The conversion callback slot is zeroed before the handle is freed, the same order
            // used by the other classes.
            TMServerAccessTorleTiaFuncs.g_pCBCtiConvert = 0;
            g_hGC.Free();
        }
        #endregion
	#region EventCallbackProcedure (unmanaged callback!)

		// this is our unmanaged callback procedure (from the C++ callback!)

		/// <summary>
		/// unmanaged callback method, which is registered in TAPIMaster, and gets called when there is a
		/// notification from tapi to TAPIMaster
		///
		/// handles all notifications from TMServer
		/// </summary>
		/// <param name="APMIdentifr">identifier of the TMServer event</param>
		/// <param name="APMData">A unmanaged pointer to data send from the TMServer</param>
		static unsafe void EvCallbackProc(uint APMIdentifr, void* APMData)
		{
		}

	#endregion

		#region Dispose
		protected virtual void Dispose(bool disposing)
        {
            if (disposing) 
            {
                g_Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // "Suppress" the CLR finalizer since for this object there is nothing to cleanup
            // when the garbage collector kicks in, Hence saving CLR from useless job ((( :-) 
            GC.SuppressFinalize(this);
        }
        #endregion
    } // CtiConvert

	/// <summary>
	/// double folded class as this is required for memory management of the unmanaged callback call
	///
	/// the class handles pbx info specific TMServer callbacks
	/// </summary>
	public class PBXInfo : IDisposable
	{
		#region Class specific constants

		/// <summary>TAPI login event</summary>
		private const uint TAPILOGIN_EVENT = 0x12019;

		// offsets into the event data, counted in 32 bit values
		private const int OFFSET_DWGENERAL = 2;
		private const int OFFSET_SZDEVICE = 4;
		/// <summary>
		/// A login event reads the login flag from slot 2, the device from byte 16 and the name
		/// from byte 32.
		/// </summary>
		private const int OFFSET_SZNAME = 8;

		#endregion

		#region Class variables

		/// <summary> PBXInfo </summary>
		private static PBXInfo m_This;

		/// <summary>
		/// intra lib callback handle
		/// </summary>
		private GCHandle g_hGC;

		#endregion

		#region Events

		/// <summary>The event raised for TM server login status events.</summary>
		public virtual event EventHandler<LoginDataArgs> OnLoginData;

		/// <summary>raises the OnLoginData event</summary>
		protected virtual void raise_OnLoginData(object sender, LoginDataArgs e)
		{
			EventHandler<LoginDataArgs> handler = OnLoginData;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

        #endregion

        #region ConstructionDestruction

        /// <summary>
        /// the TAPIMaster ServerAccess library constructor
        /// </summary>
        public unsafe PBXInfo()
        {
            // The static callback finds its instance through this field, so creating a second
            // PBXInfo sends all later login events to the newest instance only.
            m_This = this;   // save objects for callback
            TMServerAccessTorleTiaFuncs.g_pCBPBXInfo = TMServerAccessTorleTiaFuncs.KeepCallback(EvCallbackProc, ref g_hGC);
        }

        void g_Dispose()
        {
            if (!g_hGC.IsAllocated)
                return;     // disposed already; the slot may now hold a newer instance's callback
            // The login callback slot is zeroed before the handle is freed, as in the other classes.
            TMServerAccessTorleTiaFuncs.g_pCBPBXInfo = 0;
            g_hGC.Free();
        }
        #endregion

        #region Methods

        /// <summary>
        /// get license count from TMServer
        /// </summary>
        public int LicenseCount
        {
			// Each read calls the native helper again and nothing is cached, so two reads in a row
			// may return different counts.
			get { return TMServerAccessTorleTiaFuncs.CTI_GetLicenseCount(); }
		}

		/// <summary>
		/// get TMServer service status
		/// </summary>
		public uint TMServiceStatus
		{
			// The raw status code is returned as is, and this class does not interpret it.
			get { return TMServerAccessTorleTiaFuncs.CTI_GetTMServiceStatus(); }
		}
        #endregion

	#region EventCallbackProcedure (unmanaged callback!)

		// this is our unmanaged callback procedure (from the C++ callback!)

		/// <summary>
		/// unmanaged callback method, which is registered in TAPIMaster, and gets called when there is a
		/// notification from tapi to TAPIMaster
		///
		/// handles all notifications from TMServer
		/// </summary>
		/// <param name="APMIdentifr">identifier of the TMServer event</param>
		/// <param name="APMData">A unmanaged pointer to data send from the TMServer</param>
		static unsafe void EvCallbackProc(uint APMIdentifr, void* APMData)
		{
			// Only the login identifier is handled, and all other identifiers are ignored.
			switch (APMIdentifr)
			{
				case TAPILOGIN_EVENT:
				{
					//
					// received a login event
					//
					String strDevice = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZDEVICE * sizeof(int));
					// Any non-zero value in slot 2 counts as logged in, and zero counts as not
					// logged in.
					bool bLogin = (*((int*) APMData + OFFSET_DWGENERAL)) != 0;
					string strName = TMServerAccessTorleTiaFuncs.GetWideResult((sbyte*) APMData + OFFSET_SZNAME * sizeof(int));

					// The constructor takes device, name, then the flag, which is not the order
					// the values are read above.
					LoginDataArgs data = new LoginDataArgs(strDevice, strName, bLogin);

					PBXInfo pbxInfo = m_This;
					pbxInfo.raise_OnLoginData(pbxInfo, data);

					break;
				}
			}

		}

		#endregion

		#region Dispose
		/// <summary>
		/// As in the other classes, cleanup happens only when called from the public Dispose().
		/// </summary>
		protected virtual void Dispose(bool disposing)
        {
            if (disposing) 
            {
                g_Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // "Suppress" the CLR finalizer since for this object there is nothing to cleanup
            // when the garbage collector kicks in, Hence saving CLR from useless job
            GC.SuppressFinalize(this);
		}

		#endregion

	} // PBXInfo
} // TMServerAccess

namespace msclr.interop
{
	/// <summary>Class used as a base for other context node classes.</summary>
	internal class context_node_base
	{
		/// <summary>
		/// A static flag shared by every node type derived from this base, with an initial value of
		/// true.
		/// </summary>
		public static bool _Needs_Context = true;
	}

	/// <summary>Class used to track context nodes.</summary>
	internal class marshal_context : IDisposable
	{
		/// <summary>
		/// An empty nested type that carries no data or behaviour of its own.
		/// </summary>
		public class ReservedNode
		{
		}

		/// <summary>
		/// Holds objects to release when the context is disposed. Only entries that implement
		/// IDisposable are acted on.
		/// </summary>
		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		/// <summary>Default constructor.</summary>
		public marshal_context()
		{
		}

		private void clean_up_list()
		{
			// Nodes are disposed in insertion order, first added first. Entries that are not
			// IDisposable are skipped rather than rejected.
			foreach (object node in _clean_up_list)
			{
				IDisposable disposable = node as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Standard <see cref="System.IDisposable.Dispose"/> pattern.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				clean_up_list();
			}
		}

		/// <summary>
		/// Standard <see cref="System.IDisposable.Dispose"/> pattern.
		/// Releases all the resources in this <c>marshal_context</c>.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>Context node holding a native narrow string buffer.</summary>
	internal class NativeBuffer : context_node_base, IDisposable
	{
		/// <summary>
		/// A native narrow string owned by this node and released through the helper's FreeNative.
		/// </summary>
		private unsafe sbyte* _ptr;

		private unsafe void Release()
		{
			TMServerAccessTorleTiaFuncs.FreeNative(_ptr);
			_ptr = null;
		}

		/// <summary>
		/// This attribute lets corrupted-state exceptions be handled within this method.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose(bool disposing)
		{
			// Both branches release the same buffer, so the memory is freed whether the call comes
			// from Dispose or from a non-disposing path.
			if (disposing)
			{
				TMServerAccessTorleTiaFuncs.FreeNative(_ptr);
				_ptr = null;
			}
			else
			{
				Release();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>Context node holding a native unicode string copy.</summary>
	internal class UnicodeStringBuffer : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe UnicodeStringBuffer(char** _to_object, string _from_object)
		{
			// StringToHGlobalUni allocates a null-terminated UTF-16 copy in unmanaged memory, and
			// its address is written into the caller's slot. This node owns that allocation. A
			// null string yields IntPtr.Zero, so the caller's slot receives a null pointer.
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
		}

		private void FreeString()
		{
			// The zero check covers a null source string, for which nothing was allocated.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
				_ip = IntPtr.Zero;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// The string is freed whatever the disposing flag says, because it lives in unmanaged
			// memory.
			FreeString();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
} // namespace msclr.interop

namespace CrtImplementationDetails
{
	/// <summary>
	/// The exception that is thrown to indicate that the initialization of the
	/// C++ part of the module failed.
	/// </summary>
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		/// <summary>String used to indicate that the exception occurred after another error.</summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		/// <summary>
		/// The serialization constructor used when the exception is deserialized; it only restores
		/// base-class state.
		/// </summary>
		protected ModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ModuleLoadException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public ModuleLoadException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// The exception that is thrown to indicate that the C++ module failed
	/// to initialize and that an exception occurred while trying to handle
	/// this error.  The <c>NestedException</c> property can be used to
	/// get the second exception.
	/// </summary>
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// The placeholders are {0} the exception type, {1} the message, {2} the primary (inner)
		/// exception text and {3} the nested exception text.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads back the value that GetObjectData stored under the same key, so the two key
			// strings must stay identical.
			NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		/// <summary>
		/// Gets or sets an exception instance that occurred while trying to
		/// handle the exception described by <c>InnerException</c>.
		/// </summary>
		public Exception NestedException { get; set; }

		public override string ToString()
		{
			// A missing inner or nested exception becomes an empty string, so the formatted text
			// always contains both marker sections, possibly empty.
			string innerString = (InnerException != null ? InnerException.ToString() : string.Empty);
			string nestedString = (NestedException != null ? NestedException.ToString() : string.Empty);
			return string.Format(
				formatString,
				GetType(),
				Message != null ? Message : string.Empty,
				innerString != null ? innerString : string.Empty,
				nestedString != null ? nestedString : string.Empty
				);
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Stores the nested exception under the key that the serialization constructor reads.
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}

	/// <summary>
	/// Uninitializes the module before the assembly gets unloaded from an appdomain.
	/// </summary>
	internal class ModuleUninitializer : Stack
	{
		/// <summary>
		/// A single lock guards both registration and the unload run, so no handler can be added
		/// while the stack is being walked.
		/// </summary>
		private static object m_lock = new object();

		/// <summary>The singleton instance of this class.</summary>
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		/// <summary>Adds a event handling method that will get called when the appdomain unloads.</summary>
		///
		/// <param name="handler">The event handling method to add.</param>
		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			// lockTaken tells the finally block whether Monitor.Enter actually acquired the lock,
			// so Exit is never called without ownership.
			bool lockTaken = false;
			// Marks the following try/finally as a constrained execution region, so the finally
			// block is prepared in advance and the lock is still released under thread abort or
			// out-of-memory.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Monitor.Enter(m_lock, ref lockTaken);
				// Prepares the handler now so it can run during unload without needing compilation
				// at that point.
				RuntimeHelpers.PrepareDelegate(handler);
				// Handlers are pushed onto this Stack, so the last one registered runs first.
				Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_lock);
				}
			}
		}

		/// <summary>
		/// Static initializers run in textual order, so m_lock exists before the singleton is
		/// constructed. The explicit static constructor makes this happen at the first use of the
		/// type.
		/// </summary>
		[SecurityCritical]
		static ModuleUninitializer()
		{
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// Register ourself to be notified when an appdomain exits/unloads.
			EventHandler handler = new EventHandler(SingletonDomainUnload);
			// Subscribing to both events runs the handlers when a secondary domain unloads and
			// also at process exit. The default domain receives ProcessExit but not DomainUnload.
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Monitor.Enter(m_lock, ref lockTaken);
				// Enumerating a Stack yields the most recently pushed handler first. If one
				// handler throws, the remaining ones do not run, but the finally block still
				// releases the lock.
				foreach (EventHandler handler in this)
				{
					handler(source, arguments);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_lock);
				}
			}
		}
	} // class ModuleUninitializer
} // namespace CrtImplementationDetails

/// <summary>
/// call back function pointer definition
/// </summary>
/// <param name="identifier">identifier of the event</param>
/// <param name="data">pointer to the event data</param>
internal unsafe delegate void DelDataCallbackProc(uint identifier, void* data);
