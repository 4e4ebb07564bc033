/*
 * Holds the event-argument classes that carry each decoded server notification to subscribers.
 * Each class copies its constructor arguments into private fields and exposes them only through
 * getters, so values cannot change after construction. Constructor parameters are positional and
 * generically named, and their order differs between classes: device comes first in most, but the
 * call id leads in IdentityArgs and the command leads in UserToDatabaseArgs. String fields hold
 * whatever the decoder produced.
 */
using System;

namespace TMServerAccessArgs
{
	/// <summary>data of a TAPI communication with the databases</summary>
	public class ProtocolDataArgs : EventArgs
	{
		private uint m_dwStart;
		private uint m_dwEnd;
		private string m_strDevice;
		private string m_strNumber;
		private bool m_bSuccess;
		private bool m_bInbound;
		private string m_strAddress;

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

		/// <summary>
		/// Start and end are kept as the raw unsigned values from the decoder, and no relation
		/// between them is checked.
		/// </summary>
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
	}

	/// <summary>data of a user identity event</summary>
	public class IdentityArgs : EventArgs
	{
		private uint m_dwCallID;
		private string m_strDevice;
		private string m_strNumber;

		/// <summary>
		/// The argument order is call id first, then device, then number.
		/// </summary>
		public IdentityArgs(uint dw1, string str1, string str2)
		{
			m_dwCallID = dw1;
			m_strDevice = str1;
			m_strNumber = str2;
		}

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
	}

	/// <summary>data of a user to database event</summary>
	public class UserToDatabaseArgs : EventArgs
	{
		private uint m_dwCommand;
		private string m_strDevice;
		private string m_strMessage;

		/// <summary>
		/// The command is stored exactly as given, and what it means is left to subscribers.
		/// </summary>
		public UserToDatabaseArgs(uint dw1, string str1, string str2)
		{
			m_dwCommand = dw1;
			m_strDevice = str1;
			m_strMessage = str2;
		}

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
	}

	/// <summary>data of a phone number event</summary>
	public class CallNumberArgs : EventArgs
	{
		private string m_strDevice;
		private uint m_dwCallID;
		private string m_strNumber;

		/// <summary>
		/// The argument order is device, call id, number, so the first two values come in the
		/// reverse order of IdentityArgs.
		/// </summary>
		public CallNumberArgs(string str1, uint dw1, string str2)
		{
			m_strDevice = str1;
			m_dwCallID = dw1;
			m_strNumber = str2;
		}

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
	}

	/// <summary>data of a call state event</summary>
	public class CallStateArgs : EventArgs
	{
		private string m_strDevice;
		private uint m_dwState;
		private uint m_dwCallID;

		/// <summary>
		/// The state comes before the call id, and both are uint, so passing them the other way
		/// round compiles without warning.
		/// </summary>
		public CallStateArgs(string str1, uint dw1, uint dw2)
		{
			m_strDevice = str1;
			m_dwState = dw1;
			m_dwCallID = dw2;
		}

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
	}

	/// <summary>data of a new call event</summary>
	public class NewCallArgs : EventArgs
	{
		private string m_strDevice;
		private uint m_dwCallID;
		private bool m_bInbound;
		private uint m_dwStart;
		private string m_strNumber;

		/// <summary>
		/// The argument order is device, call id, inbound flag, start value, number: dw1 is the
		/// call id and dw2 the start.
		/// </summary>
		public NewCallArgs(string str1, uint dw1, bool b1, uint dw2, string str2)
		{
			m_strDevice = str1;
			m_dwCallID = dw1;
			m_bInbound = b1;
			m_dwStart = dw2;
			m_strNumber = str2;
		}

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
	}

	/// <summary>data of a login event</summary>
	public class LoginDataArgs : EventArgs
	{
		private string m_strDevice;
		private string m_strName;
		private bool m_bLogin;

		/// <summary>
		/// The name comes before the login flag here, while in ForwardingStateArgs the flag sits
		/// between the two strings.
		/// </summary>
		public LoginDataArgs(string str1, string str2, bool b1)
		{
			m_strDevice = str1;
			m_strName = str2;
			m_bLogin = b1;
		}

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
	}

	/// <summary>data of a forwarding state event</summary>
	public class ForwardingStateArgs : EventArgs
	{
		private string m_strDevice;
		private bool m_bSet;
		private string m_strTarget;

		/// <summary>
		/// The target is stored whatever the flag says, so it can be present while forwarding is
		/// reported as not set.
		/// </summary>
		public ForwardingStateArgs(string str1, bool b1, string str2)
		{
			m_strDevice = str1;
			m_bSet = b1;
			m_strTarget = str2;
		}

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
	}
}
