/*
 * Exercises the TMServerAccess classes by pushing text notifications through the native TMServer
 * library's tmstub_deliver and checking the events they raise. Each notification line starts with
 * a hex identifier, then numbered slots written n=value and @-prefixed string fields, and Recorder
 * flattens each raised EventArgs into one comparable string. Most tests create an instance,
 * subscribe, deliver and dispose before asserting, so the expected events must have arrived before
 * disposal. Other tests check replay of earlier server state, that disposal stops delivery, and
 * that each class reacts only to its own identifiers.
 */
using System.Collections.Generic;
using System.Linq;
using TMServerAccess;
using Xunit;

public class ServerAccessTests
{
	/// <summary>what a new Telephony raises while the TM server delivers the notifications</summary>
	private static List<string> TelephonyHears(string notifications)
	{
		Recorder recorder = new Recorder();
		// Subscribed hands back the same instance so it can sit in the using header and be
		// disposed when delivery is done.
		using (Telephony telephony = Subscribed(new Telephony(), recorder))
		{
			Native.tmstub_deliver(notifications);
		}
		return recorder.Events;
	}

	/// <summary>
	/// One recorder hears all six events, so a test also catches an event raised by the wrong
	/// identifier.
	/// </summary>
	private static Telephony Subscribed(Telephony telephony, Recorder recorder)
	{
		telephony.OnProtocolData += recorder.Record;
		telephony.OnIdentity += recorder.Record;
		telephony.OnCallNumber += recorder.Record;
		telephony.OnCallState += recorder.Record;
		telephony.OnNewCall += recorder.Record;
		telephony.OnForwardingState += recorder.Record;
		return telephony;
	}

	[Fact]
	public void ProtocolRecordRaisesOnProtocolData()
	{
		// Traced from the expectation: slot 2 gives dwStart, slot 3 gives dwEnd, flags 6 give
		// success and inbound, and the quotes let the address keep its space but are not part of
		// the value.
		Assert.Equal(new[] { "ProtocolDataArgs: dwStart=100, dwEnd=220, strDevice=201, strNumber=030123, bSuccess=True, bInbound=True, strAddress=Main Street 1" },
			TelephonyHears("0x1200B 2=100 3=220 4=6 @20=201 @28=030123 @68=\"Main Street 1\""));
	}

	[Fact]
	public void IdentityRaisesOnIdentity()
	{
		// The same payload under 0x12001 raises CallNumberArgs instead, so the identifier alone
		// picks the event.
		Assert.Equal(new[] { "IdentityArgs: dwCallID=17, strDevice=201, strNumber=030123" },
			TelephonyHears("0x1200D 3=17 @16=201 @32=030123"));
	}

	[Fact]
	public void PhoneNumberRaisesOnCallNumber()
	{
		Assert.Equal(new[] { "CallNumberArgs: strDevice=201, dwCallID=17, strNumber=030123" },
			TelephonyHears("0x12001 3=17 @16=201 @32=030123"));
	}

	[Fact]
	public void CallStateRaisesOnCallState()
	{
		Assert.Equal(new[] { "CallStateArgs: strDevice=201, dwState=4, dwCallID=17" },
			TelephonyHears("0x30002 2=4 3=17 @16=201"));
	}

	[Fact]
	public void NewCallRaisesOnNewCall()
	{
		Assert.Equal(new[] { "NewCallArgs: strDevice=201, dwCallID=17, bInbound=True, dwStart=100, strNumber=030123" },
			TelephonyHears("0x12018 2=100 3=17 6=1 @16=201 @32=030123"));
	}

	[Fact]
	public void ForwardingStateRaisesOnForwardingState()
	{
		Assert.Equal(new[] { "ForwardingStateArgs: strDevice=201, bSet=True, strTarget=202" },
			TelephonyHears("0x12004 2=1 @16=201 @32=202"));
	}

	[Fact]
	public void UserToDatabaseRaisesOnUserToDatabase()
	{
		Recorder recorder = new Recorder();
		using (ClientCom clientCom = new ClientCom())
		{
			clientCom.OnUserToDatabase += recorder.Record;
			Native.tmstub_deliver("0x13007 3=3 @16=201 @32=\"find 4711\"");
		}
		Assert.Equal(new[] { "UserToDatabaseArgs: dwCommand=3, strDevice=201, strMessage=find 4711" }, recorder.Events);
	}

	[Fact]
	public void LoginRaisesOnLoginData()
	{
		Recorder recorder = new Recorder();
		using (PBXInfo pbxInfo = new PBXInfo())
		{
			pbxInfo.OnLoginData += recorder.Record;
			Native.tmstub_deliver("0x12019 2=1 @16=201 @32=\"Anna Berg\"");
		}
		Assert.Equal(new[] { "LoginDataArgs: strDevice=201, strName=Anna Berg, bLogin=True" }, recorder.Events);
	}

	[Fact]
	public void LicenseCountAndServiceStatusComeFromTheServer()
	{
		// Overwrite is 1 and both values are set before PBXInfo is built, so earlier tests' values
		// cannot leak in.
		Native.setenv("TMSERVER_LICENSE_COUNT", "25", 1);
		Native.setenv("TMSERVER_SERVICE_STATUS", "4", 1);
		using (PBXInfo pbxInfo = new PBXInfo())
		{
			Assert.Equal(25, pbxInfo.LicenseCount);
			Assert.Equal(4u, pbxInfo.TMServiceStatus);
		}
	}

	[Fact]
	public void SendAllUserCallStatesSendsTheLatestStateOfEachDevice()
	{
		// Delivered while no Telephony exists, so the replay must come from state kept between
		// deliveries: sa1 goes 2 then 4 and only 4 is sent, and sa3 has only a login record, so it
		// sends no call state.
		Native.tmstub_deliver("0x30002 2=2 3=1 @16=sa1\n0x30002 2=4 3=1 @16=sa1\n0x30002 2=1 3=2 @16=sa2\n0x12019 2=1 @16=sa3");
		Recorder recorder = new Recorder();
		using (Telephony telephony = Subscribed(new Telephony(), recorder))
		{
			telephony.SendAllUserCallStates();
		}
		// Filtering on the sa prefix ignores devices left by other tests.
		Assert.Equal(new[] { "CallStateArgs: strDevice=sa1, dwState=4, dwCallID=1", "CallStateArgs: strDevice=sa2, dwState=1, dwCallID=2" },
			recorder.Events.Where(e => e.Contains("strDevice=sa")));
	}

	[Fact]
	public void SendPBXLoginLinesAnswersThroughOnLoginData()
	{
		// pl1 logs in then out, so only its logout comes back; pl3 has only a call state and sends
		// no login line.
		Native.tmstub_deliver("0x12019 2=1 @16=pl1 @32=Anna\n0x12019 2=0 @16=pl1 @32=Anna\n0x12019 2=1 @16=pl2 @32=Tom\n0x30002 2=4 @16=pl3");
		Recorder recorder = new Recorder();
		using (Telephony telephony = new Telephony())
		using (PBXInfo pbxInfo = new PBXInfo())
		{
			pbxInfo.OnLoginData += recorder.Record;
			telephony.SendPBXLoginLines();
		}
		Assert.Equal(new[] { "LoginDataArgs: strDevice=pl1, strName=Anna, bLogin=False", "LoginDataArgs: strDevice=pl2, strName=Tom, bLogin=True" },
			recorder.Events.Where(e => e.Contains("strDevice=pl")));
	}

	[Fact]
	public void DisposedClassHearsNothingMore()
	{
		Recorder recorder = new Recorder();
		// Both instances are disposed before delivery, so not even the first event may reach the
		// recorder.
		Telephony telephony = Subscribed(new Telephony(), recorder);
		PBXInfo pbxInfo = new PBXInfo();
		pbxInfo.OnLoginData += recorder.Record;
		telephony.Dispose();
		pbxInfo.Dispose();
		Native.tmstub_deliver("0x30002 2=4 3=17 @16=201\n0x12019 2=0 @16=778 @32=Lea");
		Assert.Empty(recorder.Events);
	}

	[Fact]
	public void SecondDisposeLeavesTheNewerInstanceListening()
	{
		Recorder recorder = new Recorder();
		Telephony telephony = new Telephony();
		PBXInfo pbxInfo = new PBXInfo();
		telephony.Dispose();
		pbxInfo.Dispose();
		using (Telephony newer = Subscribed(new Telephony(), recorder))
		using (PBXInfo newerPbxInfo = new PBXInfo())
		{
			newerPbxInfo.OnLoginData += recorder.Record;
			// Disposing the older instances a second time, after newer ones exist, must not detach
			// the newer ones.
			telephony.Dispose();
			pbxInfo.Dispose();
			Native.tmstub_deliver("0x30002 2=4 3=17 @16=201\n0x12019 2=0 @16=778 @32=Lea");
		}
		Assert.Equal(new[] { "CallStateArgs: strDevice=201, dwState=4, dwCallID=17", "LoginDataArgs: strDevice=778, strName=Lea, bLogin=False" },
			recorder.Events);
	}

	/// <summary>
	/// The cases show flag value 2 giving success and 4 giving inbound; 9 sets neither. Missing
	/// slots read as 0 and missing strings as empty.
	/// </summary>
	[Theory]
	[InlineData(6, true, true)]
	[InlineData(4, false, true)]
	[InlineData(2, true, false)]
	[InlineData(9, false, false)]
	public void ProtocolFlagsGiveSuccessAndDirection(int flags, bool success, bool inbound)
	{
		Assert.Equal(new[] { $"ProtocolDataArgs: dwStart=0, dwEnd=0, strDevice=201, strNumber=, bSuccess={success}, bInbound={inbound}, strAddress=" },
			TelephonyHears($"0x1200B 4={flags} @20=201"));
	}

	[Fact]
	public void RawSlotsKeepTheirBits()
	{
		// Slot values keep their 32 bits: -1 becomes 4294967295 and -2 becomes 4294967294, and any
		// nonzero slot 6, here -1, means inbound.
		Assert.Equal(new[] { "CallStateArgs: strDevice=201, dwState=4294967295, dwCallID=4294967294",
				"NewCallArgs: strDevice=201, dwCallID=0, bInbound=True, dwStart=0, strNumber=" },
			TelephonyHears("0x30002 2=-1 3=-2 @16=201\n0x12018 6=-1 @16=201"));
	}

	[Fact]
	public void EachClassKeepsOnlyTheIdentifiersItKnows()
	{
		Recorder telephonyEvents = new Recorder(), clientComEvents = new Recorder(), pbxInfoEvents = new Recorder();
		using (Telephony telephony = Subscribed(new Telephony(), telephonyEvents))
		using (ClientCom clientCom = new ClientCom())
		using (CtiConvert ctiConvert = new CtiConvert())
		using (PBXInfo pbxInfo = new PBXInfo())
		{
			clientCom.OnUserToDatabase += clientComEvents.Record;
			pbxInfo.OnLoginData += pbxInfoEvents.Record;
			// 0x99999 matches no class, so each recorder must end with exactly the one event type
			// of its own identifier.
			Native.tmstub_deliver("0x30002 2=4 3=17 @16=201\n0x13007 3=3 @16=201\n0x12019 2=1 @16=201\n0x99999 2=1 @16=201");
		}
		Assert.Equal(new[] { "CallStateArgs" }, telephonyEvents.Events.Select(e => e.Split(':')[0]));
		Assert.Equal(new[] { "UserToDatabaseArgs" }, clientComEvents.Events.Select(e => e.Split(':')[0]));
		Assert.Equal(new[] { "LoginDataArgs" }, pbxInfoEvents.Events.Select(e => e.Split(':')[0]));
	}
}
