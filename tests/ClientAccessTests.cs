/*
 * Runs CtiLogin and Telephony against the client engine library. Settings written through one
 * instance must be readable through another, values set in the environment must show up in the
 * properties, and text scripts passed to Native.tmcstub_deliver must raise exactly the expected
 * event strings in order. Each helper subscribes one Recorder to every event, delivers while the
 * instance is alive and returns the recorded events after Dispose. The dispose tests check that a
 * disposed instance hears nothing more and that a second Dispose of an older instance does not
 * silence a newer one.
 */
using System.Collections.Generic;
using TMClientAccess;
using Xunit;

public class ClientAccessTests
{
	/// <summary>
	/// Returns the same instance so that construction, subscription and a using block fit in one
	/// expression. The overloads cover CtiLogin's eight events and Telephony's thirteen.
	/// </summary>
	private static CtiLogin Subscribed(CtiLogin ctiLogin, Recorder recorder)
	{
		ctiLogin.OnConnectionState += recorder.Record;
		ctiLogin.OnMenuCommand += recorder.Record;
		ctiLogin.OnShowPhoneList += recorder.Record;
		ctiLogin.OnRaiseClient += recorder.Record;
		ctiLogin.OnLogin += recorder.Record;
		ctiLogin.OnClientClose += recorder.Record;
		ctiLogin.OnLicenseInfo += recorder.Record;
		ctiLogin.OnLocaleInfo += recorder.Record;
		return ctiLogin;
	}

	private static Telephony Subscribed(Telephony telephony, Recorder recorder)
	{
		telephony.OnCallState += recorder.Record;
		telephony.OnCallNumber += recorder.Record;
		telephony.OnProtocolData += recorder.Record;
		telephony.OnGroupMember += recorder.Record;
		telephony.OnSendUserState += recorder.Record;
		telephony.OnSendAddress += recorder.Record;
		telephony.OnObjectOfRedirect += recorder.Record;
		telephony.OnConfNotify += recorder.Record;
		telephony.OnIdentity += recorder.Record;
		telephony.OnCallReminder += recorder.Record;
		telephony.OnForwardingState += recorder.Record;
		telephony.OnAcdCancelClient += recorder.Record;
		telephony.OnTransferPendInfo += recorder.Record;
		return telephony;
	}

	/// <summary>what a new CtiLogin raises while the client engine delivers the messages</summary>
	private static List<string> CtiLoginHears(string messages)
	{
		Recorder recorder = new Recorder();
		// Delivery happens inside the using block because a disposed instance is expected to hear
		// nothing; Events is read only after the block ends.
		using (CtiLogin ctiLogin = Subscribed(new CtiLogin(), recorder))
		{
			Native.tmcstub_deliver(messages);
		}
		return recorder.Events;
	}

	/// <summary>what a new Telephony raises while the client engine delivers the messages</summary>
	private static List<string> TelephonyHears(string messages)
	{
		Recorder recorder = new Recorder();
		using (Telephony telephony = Subscribed(new Telephony(), recorder))
		{
			Native.tmcstub_deliver(messages);
		}
		return recorder.Events;
	}

	[Fact]
	public void CtiLoginSettingsRoundTripThroughTheEngine()
	{
		using (CtiLogin ctiLogin = new CtiLogin())
		{
			ctiLogin.OwnNumber = "201";
			ctiLogin.OwnName = "Anna Berg";
			ctiLogin.ServerName = "tmserver";
			ctiLogin.Port = 4711;
			ctiLogin.ShowIcon = ctiLogin.AutoConnect = ctiLogin.AssistedTelephony = ctiLogin.ShowMenu = ctiLogin.AutoLogin = true;
			ctiLogin.HotKey = ctiLogin.PhoneIcon = ctiLogin.CheckConnection = ctiLogin.AutoAnswer = true;
			// Both flags are checked through a second instance after the first is disposed, so
			// they must persist in the engine. Because the last write wins, AutoConnect is false
			// in the second place of the expected array.
			ctiLogin.AutoConnect = false;
		}
		using (CtiLogin ctiLogin = new CtiLogin())
		{
			Assert.Equal(("201", "Anna Berg", "tmserver", 4711u), (ctiLogin.OwnNumber, ctiLogin.OwnName, ctiLogin.ServerName, ctiLogin.Port));
			Assert.Equal(new[] { true, false, true, true, true, true, true, true, true },
				new[] { ctiLogin.ShowIcon, ctiLogin.AutoConnect, ctiLogin.AssistedTelephony, ctiLogin.ShowMenu, ctiLogin.AutoLogin,
					ctiLogin.HotKey, ctiLogin.PhoneIcon, ctiLogin.CheckConnection, ctiLogin.AutoAnswer });
		}
	}

	[Fact]
	public void ValuesOnlyTheEngineKnowsComeFromItsSettings()
	{
		// Overwrite flag 1 replaces values left by earlier tests. ClientActive is expected to be
		// true from "1" because any nonzero number counts as a set flag.
		Native.setenv("TMCLIENT_OPTIONS", "3", 1);
		Native.setenv("TMCLIENT_INIFILENAME", "/etc/tmclient.ini", 1);
		Native.setenv("TMCLIENT_CLIENTACTIVE", "1", 1);
		Native.setenv("TMCLIENT_CLIENTCOUNT", "2", 1);
		Native.setenv("TMCLIENT_STARTAPPPATH", "/usr/bin/crm", 1);
		Native.setenv("TMCLIENT_STARTAPPPARAM", "--number", 1);
		using (CtiLogin ctiLogin = new CtiLogin())
		{
			Assert.Equal((3u, "/etc/tmclient.ini", true, 2u, "/usr/bin/crm", "--number"),
				(ctiLogin.StartOptions, ctiLogin.ConfigFileName, ctiLogin.ClientActive, ctiLogin.ClientCount, ctiLogin.StartAppPath, ctiLogin.StartAppParam));
		}
	}

	[Fact]
	public void WindowMessagesRaiseCtiLoginEvents()
	{
		// The first two lines are expected to give nState 255 and 65535, not the numbers written
		// on those lines.
		Assert.Equal(new[] { "ConnectionStateArgs: nState=255", "ConnectionStateArgs: nState=65535", "MenuCommandArgs: dwCommand=40001",
				"ShowPhoneListArgs: ", "RaiseClientArgs: " },
			CtiLoginHears("1046 0 0\n1047 0 0\n1055 40001 0\n1056 0 515\n1057 0 0"));
	}

	[Fact]
	public void WindowMessagesWithoutAnEventAreDropped()
	{
		// Every line here must raise nothing, including 1056 with 514, although 1056 with 515
		// raised ShowPhoneList in the test above.
		Assert.Empty(CtiLoginHears("1048 0 0\n1051 0 0\n1054 0 0\n1056 0 514\n1044 0 0\n1058 0 0"));
	}

	[Fact]
	public void NetworkMessagesRaiseCtiLoginEvents()
	{
		// The last line carries Telephony's 0x2001, which CtiLogin ignores, so only four events
		// are expected. @32 and @96 are string slots 8 and 24 times four bytes.
		Assert.Equal(new[] { "LoginArgs: bSuccess=True", "ClientCloseArgs: nMinutes=5", "LicenseInfoArgs: strMessage=25 licences",
				"LocaleInfoArgs: nInternLength=3, nCountry=49, strCity=Berlin, strPBX=PBX 1" },
			CtiLoginHears("1045 0 0=0x1001 1=1\n1045 0 0=0x1002 1=5\n1045 0 0=0x1003 @32=\"25 licences\"\n" +
				"1045 0 0=0x1004 1=3 2=49 @32=Berlin @96=\"PBX 1\"\n1045 0 0=0x2001 1=4 2=17"));
	}

	[Fact]
	public void DisposedCtiLoginHearsNothingMore()
	{
		Recorder recorder = new Recorder();
		// Dispose runs before delivery, so neither kind of line may reach the recorder.
		Subscribed(new CtiLogin(), recorder).Dispose();
		Native.tmcstub_deliver("1046 0 0\n1045 0 0=0x1001 1=1");
		Assert.Empty(recorder.Events);
	}

	[Fact]
	public void TelephonySettingsRoundTripThroughTheEngine()
	{
		// The three read-only values are seeded before construction, and the six writable ones are
		// read back on the same instance.
		Native.setenv("TMCLIENT_LASTDIALEDNUMBER", "030123", 1);
		Native.setenv("TMCLIENT_FORWARDINGSTATE", "1", 1);
		Native.setenv("TMCLIENT_FORWARDINGDEST", "204", 1);
		using (Telephony telephony = new Telephony())
		{
			telephony.UserCallInfo = 3;
			telephony.DialKey = 112;
			telephony.DropKey = 113;
			telephony.DialSpecialKey = 2;
			telephony.DropSpecialKey = 4;
			telephony.PrivateState = true;
			Assert.Equal((3u, 112u, 113u, 2u, 4u, true),
				(telephony.UserCallInfo, telephony.DialKey, telephony.DropKey, telephony.DialSpecialKey, telephony.DropSpecialKey, telephony.PrivateState));
			Assert.Equal(("030123", true, "204"), (telephony.LastDialedNumber, telephony.ForwardingState, telephony.ForwardingDest));
		}
	}

	[Fact]
	public void CallMessagesRaiseTelephonyEvents()
	{
		// Each expected field traces to its line. For example, 0x2009 puts 17 in slot 2 and "Hans
		// Meier" at byte 160, which is string slot 40.
		Assert.Equal(new[] { "CallStateArgs: dwState=4, dwCallID=17", "CallNumberArgs: nType=1, dwCallID=17, strNumber=030123",
				"ProtocolDataArgs: strOther=030123, strOwn=201, dwStartTime=100, dwEndTime=220, bSuccess=True, bInbound=False",
				"SendAddressArgs: bIsAddress=True, dwCallID=17, strAddress=Main Street 1", "IdentityArgs: dwCallID=17, strMessage=Hans Meier",
				"CallReminderArgs: strUser=Anna, strNumber=030123, strMessage=call back" },
			TelephonyHears("1045 0 0=0x2001 1=4 2=17\n1045 0 0=0x2002 1=1 2=17 @32=030123\n" +
				"1045 0 0=0x2003 1=100 2=220 3=1 4=0 @32=030123 @96=201\n1045 0 0=0x2006 1=1 2=17 @32=\"Main Street 1\"\n" +
				"1045 0 0=0x2009 2=17 @160=\"Hans Meier\"\n1045 0 0=0x200A @96=Anna @32=030123 @160=\"call back\""));
	}

	[Fact]
	public void PresenceMessagesRaiseTelephonyEvents()
	{
		// The flags differ between the two messages, so reading a wrong slot would change the
		// expected booleans.
		Assert.Equal(new[] { "GroupMemberArgs: strNumber=202, strName=Tom, bOnline=True, bActiveCall=False, bRinging=True, bRedirection=False",
				"SendUserStateArgs: strNumber=202, bLogin=False, bActiveCall=True, bRinging=False, bRedirection=True" },
			TelephonyHears("1045 0 0=0x2004 1=1 2=0 3=1 4=0 @32=202 @96=Tom\n1045 0 0=0x2005 1=0 2=1 3=0 4=1 @32=202"));
	}

	[Fact]
	public void RedirectionMessagesRaiseTelephonyEvents()
	{
		// 0x200C has no fields, so its expected string ends right after the colon.
		Assert.Equal(new[] { "ObjectOfRedirectArgs: bSet=True, strNumber=203", "ConfNotifyArgs: bConf=True", "ForwardingStateArgs: bSet=False, strNumber=204",
				"AcdCancelClientArgs: ", "TransferPendInfoArgs: strMember=205, strHeldParty=030123" },
			TelephonyHears("1045 0 0=0x2007 1=1 @32=203\n1045 0 0=0x2008 1=1\n1045 0 0=0x200B 1=0 @32=204\n1045 0 0=0x200C\n" +
				"1045 0 0=0x200D @32=205 @96=030123"));
	}

	[Fact]
	public void TelephonyIgnoresMessagesThatAreNotItsOwn()
	{
		// 0x1001 belongs to CtiLogin and 0x2100 lies past 0x200D. The last line has 0x2001 in its
		// slot 0 but is still expected to raise nothing.
		Assert.Empty(TelephonyHears("1045 0 0=0x1001 1=1\n1045 0 0=0x2100 1=1\n1046 0 0\n1055 1 0=0x2001"));
	}

	[Fact]
	public void DisposedTelephonyHearsNothingMore()
	{
		Recorder recorder = new Recorder();
		Subscribed(new Telephony(), recorder).Dispose();
		Native.tmcstub_deliver("1045 0 0=0x2001 1=4 2=17");
		Assert.Empty(recorder.Events);
	}

	[Fact]
	public void SecondDisposeLeavesTheNewerInstanceListening()
	{
		Recorder recorder = new Recorder();
		Telephony telephony = new Telephony();
		telephony.Dispose();
		using (Telephony newer = Subscribed(new Telephony(), recorder))
		{
			// The older instance is disposed a second time while a newer one exists. The newer one
			// must keep hearing, so exactly one CallState reaches the recorder.
			telephony.Dispose();
			Native.tmcstub_deliver("1045 0 0=0x2001 1=4 2=17");
		}
		Assert.Equal(new[] { "CallStateArgs: dwState=4, dwCallID=17" }, recorder.Events);
	}
}
