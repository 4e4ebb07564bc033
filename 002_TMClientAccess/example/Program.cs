/*
 * Example for TMClientAccess: sets some settings of CtiLogin and Telephony, prints them all, and
 * prints every event with all its fields while the client engine delivers the messages in the
 * file named on the command line.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TMClientAccess;

internal static class Program
{
	/// <summary>the client engine stand-in of stubs/ delivers the messages written in text</summary>
	[DllImport("TMClientEngine")]
	private static extern void tmcstub_deliver(string text);

	private static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: TMClientAccessExample MESSAGES-FILE");
			return 2;
		}

		CtiLogin ctiLogin = new CtiLogin();
		Telephony telephony = new Telephony();

		ctiLogin.OwnNumber = "201";
		ctiLogin.OwnName = "Anna Berg";
		ctiLogin.ServerName = "localhost";
		ctiLogin.Port = 4711;
		ctiLogin.ShowIcon = true;
		ctiLogin.AutoConnect = true;
		ctiLogin.AutoAnswer = true;
		telephony.UserCallInfo = 3;
		telephony.DialKey = 112;
		telephony.DropKey = 113;
		telephony.DialSpecialKey = 2;
		telephony.DropSpecialKey = 4;
		telephony.PrivateState = true;
		PrintProperties("CtiLogin", ctiLogin);
		PrintProperties("Telephony", telephony);

		ctiLogin.OnConnectionState += Print;
		ctiLogin.OnMenuCommand += Print;
		ctiLogin.OnShowPhoneList += Print;
		ctiLogin.OnRaiseClient += Print;
		ctiLogin.OnLogin += Print;
		ctiLogin.OnClientClose += Print;
		ctiLogin.OnLicenseInfo += Print;
		ctiLogin.OnLocaleInfo += Print;
		telephony.OnCallState += Print;
		telephony.OnCallNumber += Print;
		telephony.OnProtocolData += Print;
		telephony.OnGroupMember += Print;
		telephony.OnSendUserState += Print;
		telephony.OnSendAddress += Print;
		telephony.OnObjectOfRedirect += Print;
		telephony.OnConfNotify += Print;
		telephony.OnIdentity += Print;
		telephony.OnCallReminder += Print;
		telephony.OnForwardingState += Print;
		telephony.OnAcdCancelClient += Print;
		telephony.OnTransferPendInfo += Print;

		tmcstub_deliver(File.ReadAllText(args[0]));

		telephony.Dispose();
		ctiLogin.Dispose();
		return 0;
	}

	/// <summary>prints an event's args with all their fields</summary>
	private static void Print(object sender, EventArgs e)
	{
		PrintProperties(e.GetType().Name, e);
	}

	/// <summary>prints all public properties of an object</summary>
	private static void PrintProperties(string title, object o)
	{
		Console.WriteLine(title + ": " + string.Join(", ",
			o.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(o))));
	}
}
