/*
 * Example for TMServerAccess: prints every event of Telephony, ClientCom and PBXInfo with all its
 * fields while the TM server delivers the notifications in the file named on the command line.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TMServerAccess;

internal static class Program
{
	/// <summary>the TM server stand-in of stubs/ delivers the notifications written in text</summary>
	[DllImport("TMServer")]
	private static extern void tmstub_deliver(string text);

	private static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: TMServerAccessExample NOTIFICATIONS-FILE");
			return 2;
		}

		Telephony telephony = new Telephony();
		ClientCom clientCom = new ClientCom();
		CtiConvert ctiConvert = new CtiConvert();
		PBXInfo pbxInfo = new PBXInfo();

		telephony.OnProtocolData += Print;
		telephony.OnIdentity += Print;
		telephony.OnCallNumber += Print;
		telephony.OnCallState += Print;
		telephony.OnNewCall += Print;
		telephony.OnForwardingState += Print;
		clientCom.OnUserToDatabase += Print;
		pbxInfo.OnLoginData += Print;

		Console.WriteLine("LicenseCount: " + pbxInfo.LicenseCount);
		Console.WriteLine("TMServiceStatus: " + pbxInfo.TMServiceStatus);

		tmstub_deliver(File.ReadAllText(args[0]));
		Console.WriteLine("SendAllUserCallStates");
		telephony.SendAllUserCallStates();
		Console.WriteLine("SendPBXLoginLines");
		telephony.SendPBXLoginLines();

		telephony.Dispose();
		clientCom.Dispose();
		ctiConvert.Dispose();
		pbxInfo.Dispose();
		return 0;
	}

	/// <summary>prints an event's args with all their fields</summary>
	private static void Print(object sender, EventArgs e)
	{
		Console.WriteLine(e.GetType().Name + ": " + string.Join(", ",
			e.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(e))));
	}
}
