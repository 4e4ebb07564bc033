/*
 * Defines immutable event-argument classes, each deriving from EventArgs. Each class copies its
 * constructor arguments into private fields and exposes them through read-only expression-bodied
 * properties. No class validates or transforms its inputs, so null strings, negative counts and
 * numeric codes reach handlers exactly as the raiser passed them. Constructor parameters have
 * positional names such as dw1 or b2, so only the assignment order inside each constructor decides
 * which property gets which argument. Five classes hold no data and signal only by being raised.
 * Boolean parameters are marked for one-byte marshaling, which matters only when a constructor is
 * reached through interop.
 */
using System;
using System.Runtime.InteropServices;

namespace TMClientAccessArgs
{
	public class ConnectionStateArgs : EventArgs
	{
		private int m_nState;

		/// <summary>
		/// The value is stored unchanged with no range check, so any int, including a negative one,
		/// reaches handlers.
		/// </summary>
		public ConnectionStateArgs(int n1)
		{
			m_nState = n1;
		}

		public int nState => m_nState;
	}

	public class CallStateArgs : EventArgs
	{
		private uint m_dwState;

		private uint m_dwCallID;

		/// <summary>
		/// The first argument becomes dwState and the second dwCallID. Both are uint, so swapping
		/// them at a call site compiles silently; new CallStateArgs(3, 17) yields dwState 3 and
		/// dwCallID 17.
		/// </summary>
		public CallStateArgs(uint dw1, uint dw2)
		{
			m_dwState = dw1;
			m_dwCallID = dw2;
		}

		public uint dwState => m_dwState;

		public uint dwCallID => m_dwCallID;
	}

	public class CallNumberArgs : EventArgs
	{
		private int m_nType;

		private uint m_dwCallID;

		private string m_strNumber;

		/// <summary>
		/// Arguments map in order to nType, dwCallID and strNumber, and strNumber may be null or
		/// empty because it is stored as given.
		/// </summary>
		public CallNumberArgs(int n1, uint dw1, string str1)
		{
			m_nType = n1;
			m_dwCallID = dw1;
			m_strNumber = str1;
		}

		public int nType => m_nType;

		public uint dwCallID => m_dwCallID;

		public string strNumber => m_strNumber;
	}

	/// <summary>
	/// Carries no data, so handlers learn only that the event was raised.
	/// </summary>
	public class ShowPhoneListArgs : EventArgs
	{
	}

	public class LoginArgs : EventArgs
	{
		private bool m_bSuccess;

		public bool bSuccess => m_bSuccess;

		/// <summary>
		/// U1 marshals the flag as a single byte when this constructor is called through interop;
		/// managed callers just pass an ordinary bool.
		/// </summary>
		public LoginArgs([MarshalAs(UnmanagedType.U1)] bool b1)
		{
			m_bSuccess = b1;
		}
	}

	public class MenuCommandArgs : EventArgs
	{
		private uint m_dwCommand;

		public uint dwCommand => m_dwCommand;

		public MenuCommandArgs(uint dw1)
		{
			m_dwCommand = dw1;
		}
	}

	public class ServerMessageArgs : EventArgs
	{
		private string m_strMessage;

		public string strMessage => m_strMessage;

		public ServerMessageArgs(string str1)
		{
			m_strMessage = str1;
		}
	}

	public class ClientCloseArgs : EventArgs
	{
		private int m_nMinutes;

		public int nMinutes => m_nMinutes;

		/// <summary>
		/// The minute count has no bounds check, so zero or negative values reach handlers
		/// unchanged.
		/// </summary>
		public ClientCloseArgs(int n1)
		{
			m_nMinutes = n1;
		}
	}

	public class InvalidStringFormatArgs : EventArgs
	{
	}

	public class ProtocolDataArgs : EventArgs
	{
		private string m_strOther;

		private string m_strOwn;

		private uint m_dwStartTime;

		private uint m_dwEndTime;

		private bool m_bSuccess;

		private bool m_bInbound;

		public string strOther => m_strOther;

		public string strOwn => m_strOwn;

		public uint dwStartTime => m_dwStartTime;

		public uint dwEndTime => m_dwEndTime;

		public bool bSuccess => m_bSuccess;

		public bool bInbound => m_bInbound;

		/// <summary>
		/// The two strings map to strOther then strOwn, the two uints to dwStartTime then
		/// dwEndTime, and the two flags to bSuccess then bInbound. Nothing checks that the end
		/// value is not below the start value.
		/// </summary>
		public ProtocolDataArgs(string str1, string str2, uint dw1, uint dw2, [MarshalAs(UnmanagedType.U1)] bool b1, [MarshalAs(UnmanagedType.U1)] bool b2)
		{
			m_strOther = str1;
			m_strOwn = str2;
			m_dwStartTime = dw1;
			m_dwEndTime = dw2;
			m_bSuccess = b1;
			m_bInbound = b2;
		}
	}

	public class UserToUserArgs : EventArgs
	{
		private string m_strNumber;

		private string m_strMessage;

		public string strNumber => m_strNumber;

		public string strMessage => m_strMessage;

		public UserToUserArgs(string str1, string str2)
		{
			m_strNumber = str1;
			m_strMessage = str2;
		}
	}

	public class DatabaseToUserArgs : EventArgs
	{
		private uint m_dwCommand;

		private string m_strMessage;

		public uint dwCommand => m_dwCommand;

		public string strMessage => m_strMessage;

		/// <summary>
		/// dwCommand comes first and strMessage second, the same uint-then-string shape
		/// IdentityArgs uses with dwCallID.
		/// </summary>
		public DatabaseToUserArgs(uint dw1, string str1)
		{
			m_dwCommand = dw1;
			m_strMessage = str1;
		}
	}

	public class GroupMemberArgs : EventArgs
	{
		private string m_strNumber;

		private string m_strName;

		private bool m_bOnline;

		private bool m_bActiveCall;

		private bool m_bRinging;

		private bool m_bRedirection;

		public string strNumber => m_strNumber;

		public string strName => m_strName;

		public bool bOnline => m_bOnline;

		public bool bActiveCall => m_bActiveCall;

		public bool bRinging => m_bRinging;

		public bool bRedirection => m_bRedirection;

		/// <summary>
		/// str1 is the number and str2 the name, and b1 to b4 set bOnline, bActiveCall, bRinging
		/// and bRedirection in that order. For example, new GroupMemberArgs(n, m, true, false,
		/// true, false) reports online and ringing only.
		/// </summary>
		public GroupMemberArgs(string str1, string str2, [MarshalAs(UnmanagedType.U1)] bool b1, [MarshalAs(UnmanagedType.U1)] bool b2, [MarshalAs(UnmanagedType.U1)] bool b3, [MarshalAs(UnmanagedType.U1)] bool b4)
		{
			m_strNumber = str1;
			m_strName = str2;
			m_bOnline = b1;
			m_bActiveCall = b2;
			m_bRinging = b3;
			m_bRedirection = b4;
		}
	}

	public class SendUserStateArgs : EventArgs
	{
		private string m_strNumber;

		private bool m_bLogin;

		private bool m_bActiveCall;

		private bool m_bRinging;

		private bool m_bRedirection;

		public string strNumber => m_strNumber;

		public bool bLogin => m_bLogin;

		public bool bActiveCall => m_bActiveCall;

		public bool bRinging => m_bRinging;

		public bool bRedirection => m_bRedirection;

		/// <summary>
		/// The last three flags follow the same order as in GroupMemberArgs, but the first flag is
		/// bLogin rather than bOnline, and no name is carried.
		/// </summary>
		public SendUserStateArgs(string str1, [MarshalAs(UnmanagedType.U1)] bool b1, [MarshalAs(UnmanagedType.U1)] bool b2, [MarshalAs(UnmanagedType.U1)] bool b3, [MarshalAs(UnmanagedType.U1)] bool b4)
		{
			m_strNumber = str1;
			m_bLogin = b1;
			m_bActiveCall = b2;
			m_bRinging = b3;
			m_bRedirection = b4;
		}
	}

	public class ChatStartArgs : EventArgs
	{
		private bool m_bStartOK;

		private string m_strUser;

		public bool bStartOK => m_bStartOK;

		public string strUser => m_strUser;

		public ChatStartArgs([MarshalAs(UnmanagedType.U1)] bool b1, string str1)
		{
			m_bStartOK = b1;
			m_strUser = str1;
		}
	}

	public class ChatStopArgs : EventArgs
	{
	}

	public class ChatMessageArgs : EventArgs
	{
		private string m_strMessage;

		public string strMessage => m_strMessage;

		public ChatMessageArgs(string str1)
		{
			m_strMessage = str1;
		}
	}

	public class SQLLoginArgs : EventArgs
	{
		private bool m_bSuccess;

		public bool bSuccess => m_bSuccess;

		public SQLLoginArgs([MarshalAs(UnmanagedType.U1)] bool b1)
		{
			m_bSuccess = b1;
		}
	}

	public class SQLDataArgs : EventArgs
	{
		private uint m_dwRequest;

		private int m_nCount;

		private string m_strCommand;

		public uint dwRequest => m_dwRequest;

		public int nCount => m_nCount;

		public string strCommand => m_strCommand;

		/// <summary>
		/// Arguments map in order to dwRequest, nCount and strCommand. nCount is a signed int
		/// stored unchecked, so a negative count is not rejected.
		/// </summary>
		public SQLDataArgs(uint dw1, int n1, string str1)
		{
			m_dwRequest = dw1;
			m_nCount = n1;
			m_strCommand = str1;
		}
	}

	public class SQLEndArgs : EventArgs
	{
		private uint m_dwRequest;

		private bool m_bSuccess;

		public uint dwRequest => m_dwRequest;

		public bool bSuccess => m_bSuccess;

		public SQLEndArgs(uint dw1, [MarshalAs(UnmanagedType.U1)] bool b1)
		{
			m_dwRequest = dw1;
			m_bSuccess = b1;
		}
	}

	public class DbBookRecordArgs : EventArgs
	{
		private string m_strName;

		private string m_strNumber;

		private string m_strExtra;

		public string strName => m_strName;

		public string strNumber => m_strNumber;

		public string strExtra => m_strExtra;

		/// <summary>
		/// str1 sets strName, str2 strNumber and str3 strExtra; all three are strings, so only
		/// call-site order keeps them apart.
		/// </summary>
		public DbBookRecordArgs(string str1, string str2, string str3)
		{
			m_strName = str1;
			m_strNumber = str2;
			m_strExtra = str3;
		}
	}

	public class SendAddressArgs : EventArgs
	{
		private bool m_bIsAddress;

		private uint m_dwCallID;

		private string m_strAddress;

		public bool bIsAddress => m_bIsAddress;

		public uint dwCallID => m_dwCallID;

		public string strAddress => m_strAddress;

		/// <summary>
		/// bIsAddress comes first, then dwCallID, then strAddress.
		/// </summary>
		public SendAddressArgs([MarshalAs(UnmanagedType.U1)] bool b1, uint dw1, string str1)
		{
			m_bIsAddress = b1;
			m_dwCallID = dw1;
			m_strAddress = str1;
		}
	}

	public class RaiseClientArgs : EventArgs
	{
	}

	public class ObjectOfRedirectArgs : EventArgs
	{
		private bool m_bSet;

		private string m_strNumber;

		public bool bSet => m_bSet;

		public string strNumber => m_strNumber;

		/// <summary>
		/// bSet comes first, then strNumber; ForwardingStateArgs has the identical shape and
		/// argument order.
		/// </summary>
		public ObjectOfRedirectArgs([MarshalAs(UnmanagedType.U1)] bool b1, string str1)
		{
			m_bSet = b1;
			m_strNumber = str1;
		}
	}

	public class ConfNotifyArgs : EventArgs
	{
		private bool m_bConf;

		public bool bConf => m_bConf;

		public ConfNotifyArgs([MarshalAs(UnmanagedType.U1)] bool b1)
		{
			m_bConf = b1;
		}
	}

	public class LicenseInfoArgs : EventArgs
	{
		private string m_strMessage;

		public string strMessage => m_strMessage;

		public LicenseInfoArgs(string str1)
		{
			m_strMessage = str1;
		}
	}

	public class IdentityArgs : EventArgs
	{
		private uint m_dwCallID;

		private string m_strMessage;

		public uint dwCallID => m_dwCallID;

		public string strMessage => m_strMessage;

		public IdentityArgs(uint dw1, string str1)
		{
			m_dwCallID = dw1;
			m_strMessage = str1;
		}
	}

	public class LocaleInfoArgs : EventArgs
	{
		private int m_nInternLength;

		private int m_nCountry;

		private string m_strCity;

		private string m_strPBX;

		public int nInternLength => m_nInternLength;

		public int nCountry => m_nCountry;

		public string strCity => m_strCity;

		public string strPBX => m_strPBX;

		/// <summary>
		/// n1 sets nInternLength, n2 sets nCountry, str1 strCity and str2 strPBX. Swapping the two
		/// ints at a call site compiles without error.
		/// </summary>
		public LocaleInfoArgs(int n1, int n2, string str1, string str2)
		{
			m_nInternLength = n1;
			m_nCountry = n2;
			m_strCity = str1;
			m_strPBX = str2;
		}
	}

	public class CallReminderArgs : EventArgs
	{
		private string m_strUser;

		private string m_strNumber;

		private string m_strMessage;

		public string strUser => m_strUser;

		public string strNumber => m_strNumber;

		public string strMessage => m_strMessage;

		/// <summary>
		/// str1 sets strUser, str2 strNumber and str3 strMessage, so argument order is the only
		/// thing that keeps the user and the number apart.
		/// </summary>
		public CallReminderArgs(string str1, string str2, string str3)
		{
			m_strUser = str1;
			m_strNumber = str2;
			m_strMessage = str3;
		}
	}

	public class ForwardingStateArgs : EventArgs
	{
		private bool m_bSet;

		private string m_strNumber;

		public bool bSet => m_bSet;

		public string strNumber => m_strNumber;

		public ForwardingStateArgs([MarshalAs(UnmanagedType.U1)] bool b1, string str1)
		{
			m_bSet = b1;
			m_strNumber = str1;
		}
	}

	public class AcdCancelClientArgs : EventArgs
	{
	}

	public class TransferPendInfoArgs : EventArgs
	{
		private string m_strMember;

		private string m_strHeldParty;

		public string strMember => m_strMember;

		public string strHeldParty => m_strHeldParty;

		/// <summary>
		/// str1 becomes strMember and str2 strHeldParty.
		/// </summary>
		public TransferPendInfoArgs(string str1, string str2)
		{
			m_strMember = str1;
			m_strHeldParty = str2;
		}
	}
}
