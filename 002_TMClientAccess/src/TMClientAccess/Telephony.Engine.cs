/*
 * Turns a network message that the client engine passes by address into one of Telephony's
 * thirteen events, and maps Telephony's settings onto named values held by the engine. The
 * constructor stores the instance in the static m_This and puts the callback's native address into
 * Module1.g_pCBTelephony, which is the slot Module1's message procedure calls for every engine
 * message. TranslateNetworkMessage reads the identifier in slot 0 and then the fields at later
 * 32-bit slots. Getters and setters go through Module1's GetText, GetNumber and GetFlag, so every
 * read asks the engine again and nothing is cached in the object.
 */
using System;
using TMClientAccessArgs;

namespace TMClientAccess
{
    /// <summary>
    /// The part of Telephony that reaches the client engine: the registration of the callback, the
    /// settings and the network messages that the engine received from the server.
    /// </summary>
    public partial class Telephony
    {
        // identifiers of Telephony's network messages, in their first 32-bit slot
        private const int CALLSTATE_MESSAGE = 0x2001;
        private const int CALLNUMBER_MESSAGE = 0x2002;
        private const int PROTOCOLDATA_MESSAGE = 0x2003;
        private const int GROUPMEMBER_MESSAGE = 0x2004;
        private const int SENDUSERSTATE_MESSAGE = 0x2005;
        private const int SENDADDRESS_MESSAGE = 0x2006;
        private const int OBJECTOFREDIRECT_MESSAGE = 0x2007;
        private const int CONFNOTIFY_MESSAGE = 0x2008;
        private const int IDENTITY_MESSAGE = 0x2009;
        private const int CALLREMINDER_MESSAGE = 0x200A;
        private const int FORWARDINGSTATE_MESSAGE = 0x200B;
        private const int ACDCANCELCLIENT_MESSAGE = 0x200C;
        /// <summary>
        /// The identifiers run from 0x2001 to 0x200D, and CtiLogin's run from 0x1001 to 0x1004, so
        /// each class's switch skips the other's messages; an identifier such as 0x2100 matches no
        /// case and raises nothing.
        /// </summary>
        private const int TRANSFERPENDINFO_MESSAGE = 0x200D;

        // offsets into the network message, counted in 32 bit values
        private const int OFFSET_DWIDENTIFIER = 0;
        /// <summary>
        /// Slot 1 holds the state, the number type, the start time or the one flag that a message
        /// has (set, conference, is address, online or login); slot 2 the call id or the end time.
        /// </summary>
        private const int OFFSET_DWSTATE = 1;
        private const int OFFSET_NTYPE = 1;
        private const int OFFSET_DWSTARTTIME = 1;
        private const int OFFSET_BSET = 1;
        private const int OFFSET_BCONF = 1;
        private const int OFFSET_BISADDRESS = 1;
        private const int OFFSET_BONLINE = 1;
        private const int OFFSET_BLOGIN = 1;
        /// <summary>
        /// Slot 2 also holds the active-call flag of the GroupMember and SendUserState messages.
        /// For ProtocolData, slots 1 to 4 are start time, end time, success and inbound, in that
        /// order.
        /// </summary>
        private const int OFFSET_DWCALLID = 2;
        private const int OFFSET_DWENDTIME = 2;
        private const int OFFSET_BACTIVECALL = 2;
        private const int OFFSET_BSUCCESS = 3;
        private const int OFFSET_BRINGING = 3;
        private const int OFFSET_BINBOUND = 4;
        private const int OFFSET_BREDIRECTION = 4;
        /// <summary>
        /// Strings are null-terminated ANSI text at byte offset slot * sizeof(int): slot 8 is byte
        /// 32, slot 24 byte 96 and slot 40 byte 160.
        /// </summary>
        private const int OFFSET_SZNUMBER = 8;
        /// <summary>
        /// No message reads two strings from the same slot. For example, CallReminder reads bytes
        /// 32, 96 and 160. String starts are 64 bytes apart, and each string is read up to its null
        /// terminator.
        /// </summary>
        private const int OFFSET_SZOTHER = 8;
        private const int OFFSET_SZADDRESS = 8;
        private const int OFFSET_SZMEMBER = 8;
        private const int OFFSET_SZNAME = 24;
        private const int OFFSET_SZOWN = 24;
        private const int OFFSET_SZUSER = 24;
        private const int OFFSET_SZHELDPARTY = 24;
        private const int OFFSET_SZMESSAGE = 40;

        /// <summary>
        /// The static callback finds its instance through m_This, so the newest Telephony hears the
        /// client engine's messages.
        /// </summary>
        public Telephony()
        {
            // Each new Telephony overwrites m_This, so only the newest instance raises events for
            // engine messages. The tests expect that disposing an older instance after a newer one
            // exists leaves the newer one listening.
            m_This = this;
            // KeepCallback stores a GCHandle in m_hGC so the delegate stays alive while native
            // code holds its address. The slot then holds this address, replacing an earlier
            // instance's.
            Module1.g_pCBTelephony = Module1.KeepCallback(new DelMessageCallbackProc(EvCallbackProc), ref m_hGC);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// LastDialedNumber, ForwardingDest and ForwardingState have only getters here. The tests
        /// supply them through TMCLIENT_ environment variables before construction.
        /// </summary>
        private string GetLastDialedNumber() { return Module1.GetText("LastDialedNumber"); }

        private string GetForwardingDest() { return Module1.GetText("ForwardingDest"); }

        private bool GetForwardingState() { return Module1.GetFlag("ForwardingState"); }

        /// <summary>
        /// GetNumber ignores the result of TryParse, so text that is empty or not a uint reads as
        /// 0.
        /// </summary>
        private uint GetUserCallInfo() { return Module1.GetNumber("UserCallInfo"); }

        /// <summary>
        /// SetNumber stores the decimal text, so DialKey 112 is written as "112" and reads back as
        /// 112u.
        /// </summary>
        private void SetUserCallInfo(uint value) { Module1.SetNumber("UserCallInfo", value); }

        private uint GetDialKey() { return Module1.GetNumber("DialKey"); }

        private void SetDialKey(uint value) { Module1.SetNumber("DialKey", value); }

        private uint GetDropKey() { return Module1.GetNumber("DropKey"); }

        private void SetDropKey(uint value) { Module1.SetNumber("DropKey", value); }

        private uint GetDialSpecialKey() { return Module1.GetNumber("DialSpecialKey"); }

        private void SetDialSpecialKey(uint value) { Module1.SetNumber("DialSpecialKey", value); }

        private uint GetDropSpecialKey() { return Module1.GetNumber("DropSpecialKey"); }

        private void SetDropSpecialKey(uint value) { Module1.SetNumber("DropSpecialKey", value); }

        private bool GetPrivateState() { return Module1.GetFlag("PrivateState"); }

        /// <summary>
        /// SetFlag writes "1" or "0". On reading, any nonzero number counts as true, so a stored
        /// "2" also reads as true.
        /// </summary>
        private void SetPrivateState(bool value) { Module1.SetFlag("PrivateState", value); }

        /// <summary>
        /// Raises the event of a network message that the client engine received from the server;
        /// lParam is its address. Messages that are not Telephony's are ignored.
        /// </summary>
        private static unsafe void TranslateNetworkMessage(long lParam)
        {
            // Slot n is the int at byte 4n of the message. Fields passed as uint are cast, so a
            // slot holding -1 becomes 4294967295.
            int* message = (int*)lParam;
            Telephony telephony = m_This;

            // Any identifier other than the thirteen cases falls through the switch and raises
            // nothing.
            switch (message[OFFSET_DWIDENTIFIER])
            {
                case CALLSTATE_MESSAGE:
                    // Example: slot 1 = 4 and slot 2 = 17 give CallStateArgs with state 4 and call
                    // id 17.
                    telephony.raise_OnCallState(telephony, new CallStateArgs((uint)message[OFFSET_DWSTATE], (uint)message[OFFSET_DWCALLID]));
                    break;
                case CALLNUMBER_MESSAGE:
                    // nType stays a signed int, while the call id is cast to uint.
                    telephony.raise_OnCallNumber(telephony, new CallNumberArgs(message[OFFSET_NTYPE], (uint)message[OFFSET_DWCALLID],
                        Module1.GetMessageString(lParam, OFFSET_SZNUMBER)));
                    break;
                case PROTOCOLDATA_MESSAGE:
                    // Example: slots 1=100, 2=220, 3=1 and 4=0, with "030123" at byte 32 and "201"
                    // at byte 96, give start 100, end 220, success true and inbound false.
                    telephony.raise_OnProtocolData(telephony, new ProtocolDataArgs(Module1.GetMessageString(lParam, OFFSET_SZOTHER),
                        Module1.GetMessageString(lParam, OFFSET_SZOWN), (uint)message[OFFSET_DWSTARTTIME], (uint)message[OFFSET_DWENDTIME],
                        message[OFFSET_BSUCCESS] != 0, message[OFFSET_BINBOUND] != 0));
                    break;
                case GROUPMEMBER_MESSAGE:
                    // The four flags come from slots 1 to 4. Each is true for any nonzero value,
                    // not only 1.
                    telephony.raise_OnGroupMember(telephony, new GroupMemberArgs(Module1.GetMessageString(lParam, OFFSET_SZNUMBER),
                        Module1.GetMessageString(lParam, OFFSET_SZNAME), message[OFFSET_BONLINE] != 0, message[OFFSET_BACTIVECALL] != 0,
                        message[OFFSET_BRINGING] != 0, message[OFFSET_BREDIRECTION] != 0));
                    break;
                case SENDUSERSTATE_MESSAGE:
                    // This uses the same slots as GroupMember, but slot 1 is the login flag and
                    // only the number string is read.
                    telephony.raise_OnSendUserState(telephony, new SendUserStateArgs(Module1.GetMessageString(lParam, OFFSET_SZNUMBER),
                        message[OFFSET_BLOGIN] != 0, message[OFFSET_BACTIVECALL] != 0, message[OFFSET_BRINGING] != 0,
                        message[OFFSET_BREDIRECTION] != 0));
                    break;
                case SENDADDRESS_MESSAGE:
                    telephony.raise_OnSendAddress(telephony, new SendAddressArgs(message[OFFSET_BISADDRESS] != 0, (uint)message[OFFSET_DWCALLID],
                        Module1.GetMessageString(lParam, OFFSET_SZADDRESS)));
                    break;
                case OBJECTOFREDIRECT_MESSAGE:
                    telephony.raise_OnObjectOfRedirect(telephony, new ObjectOfRedirectArgs(message[OFFSET_BSET] != 0,
                        Module1.GetMessageString(lParam, OFFSET_SZNUMBER)));
                    break;
                case CONFNOTIFY_MESSAGE:
                    telephony.raise_OnConfNotify(telephony, new ConfNotifyArgs(message[OFFSET_BCONF] != 0));
                    break;
                case IDENTITY_MESSAGE:
                    // Identity reads the call id from slot 2 and the text from slot 40 (byte 160);
                    // slot 1 is not read.
                    telephony.raise_OnIdentity(telephony, new IdentityArgs((uint)message[OFFSET_DWCALLID],
                        Module1.GetMessageString(lParam, OFFSET_SZMESSAGE)));
                    break;
                case CALLREMINDER_MESSAGE:
                    // The arguments are user (slot 24), number (slot 8) and message (slot 40), so
                    // their order differs from the order of the slots.
                    telephony.raise_OnCallReminder(telephony, new CallReminderArgs(Module1.GetMessageString(lParam, OFFSET_SZUSER),
                        Module1.GetMessageString(lParam, OFFSET_SZNUMBER), Module1.GetMessageString(lParam, OFFSET_SZMESSAGE)));
                    break;
                case FORWARDINGSTATE_MESSAGE:
                    telephony.raise_OnForwardingState(telephony, new ForwardingStateArgs(message[OFFSET_BSET] != 0,
                        Module1.GetMessageString(lParam, OFFSET_SZNUMBER)));
                    break;
                case ACDCANCELCLIENT_MESSAGE:
                    // AcdCancelClient carries nothing beyond its identifier, so its args have no
                    // fields.
                    telephony.raise_OnAcdCancelClient(telephony, new AcdCancelClientArgs());
                    break;
                case TRANSFERPENDINFO_MESSAGE:
                    // The member string is read from byte 32 and the held party from byte 96.
                    telephony.raise_OnTransferPendInfo(telephony, new TransferPendInfoArgs(Module1.GetMessageString(lParam, OFFSET_SZMEMBER),
                        Module1.GetMessageString(lParam, OFFSET_SZHELDPARTY)));
                    break;
            }
        }
    }
}
