using System;
using TMClientAccessArgs;


#nullable disable
namespace TMClientAccess
{
  /// <summary>
  /// The part of CtiLogin that reaches the client engine: the registration of the callback, the
  /// settings and the network messages that the engine received from the server.
  /// </summary>
  public partial class CtiLogin
  {
    // identifiers of CtiLogin's network messages, in their first 32-bit slot
    private const int LOGIN_MESSAGE = 0x1001;
    private const int CLIENTCLOSE_MESSAGE = 0x1002;
    private const int LICENSEINFO_MESSAGE = 0x1003;
    private const int LOCALEINFO_MESSAGE = 0x1004;

    // offsets into the network message, counted in 32 bit values
    private const int OFFSET_DWIDENTIFIER = 0;
    private const int OFFSET_BSUCCESS = 1;
    private const int OFFSET_NMINUTES = 1;
    private const int OFFSET_NINTERNLENGTH = 1;
    private const int OFFSET_NCOUNTRY = 2;
    /// <summary>
    /// Strings are null-terminated ANSI text at byte offset slot * sizeof(int): 32 and 96.
    /// </summary>
    private const int OFFSET_SZMESSAGE = 8;
    private const int OFFSET_SZCITY = 8;
    private const int OFFSET_SZPBX = 24;

    /// <summary>
    /// The static callback finds its instance through m_This, so the newest CtiLogin hears the
    /// client engine's messages.
    /// </summary>
    public CtiLogin()
    {
      CtiLogin.m_This = this;
      Module1.g_pCBCtiLogin = Module1.KeepCallback(new DelMessageCallbackProc(CtiLogin.EvCallbackProc), ref this.m_hGC);
      GC.KeepAlive(this);
    }

    private uint GetOptions() => Module1.GetNumber("Options");

    private string GetIniFileName() => Module1.GetText("IniFileName");

    private string GetOwnerNumber() => Module1.GetText("OwnerNumber");

    private void SetOwnerNumber(string value) => Module1.SetText("OwnerNumber", value);

    private string GetOwnerName() => Module1.GetText("OwnerName");

    private void SetOwnerName(string value) => Module1.SetText("OwnerName", value);

    private string GetServerName() => Module1.GetText("ServerName");

    private void SetServerName(string value) => Module1.SetText("ServerName", value);

    private uint GetPortNumber() => Module1.GetNumber("PortNumber");

    private void SetPortNumber(uint value) => Module1.SetNumber("PortNumber", value);

    private bool IsClientActive() => Module1.GetFlag("ClientActive");

    private uint GetClientCount() => Module1.GetNumber("ClientCount");

    private string GetStartAppPath() => Module1.GetText("StartAppPath");

    private string GetStartAppParam() => Module1.GetText("StartAppParam");

    private bool GetShowIcon() => Module1.GetFlag("ShowIcon");

    private void SetShowIcon(bool value) => Module1.SetFlag("ShowIcon", value);

    private bool GetAutoConnect() => Module1.GetFlag("AutoConnect");

    private void SetAutoConnect(bool value) => Module1.SetFlag("AutoConnect", value);

    private bool GetAssistedTelephony() => Module1.GetFlag("AssistedTelephony");

    private void SetAssistedTelephony(bool value) => Module1.SetFlag("AssistedTelephony", value);

    private bool GetShowMenu() => Module1.GetFlag("ShowMenu");

    private void SetShowMenu(bool value) => Module1.SetFlag("ShowMenu", value);

    private bool GetAutoLogin() => Module1.GetFlag("AutoLogin");

    private void SetAutoLogin(bool value) => Module1.SetFlag("AutoLogin", value);

    private bool GetHotKey() => Module1.GetFlag("HotKey");

    private void SetHotKey(bool value) => Module1.SetFlag("HotKey", value);

    private bool GetPhoneIcon() => Module1.GetFlag("PhoneIcon");

    private void SetPhoneIcon(bool value) => Module1.SetFlag("PhoneIcon", value);

    private bool GetCheckConnection() => Module1.GetFlag("CheckConnection");

    private void SetCheckConnection(bool value) => Module1.SetFlag("CheckConnection", value);

    private bool GetAutoAnswer() => Module1.GetFlag("AutoAnswer");

    private void SetAutoAnswer(bool value) => Module1.SetFlag("AutoAnswer", value);

    /// <summary>
    /// Raises the event of a network message that the client engine received from the server;
    /// lParam is its address. Messages that are not CtiLogin's are ignored.
    /// </summary>
    private static unsafe void TranslateNetworkMessage(long lParam)
    {
      int* message = (int*) lParam;
      CtiLogin mThis = CtiLogin.m_This;
      switch (message[OFFSET_DWIDENTIFIER])
      {
        case LOGIN_MESSAGE:
          mThis.raise_OnLogin(mThis, new LoginArgs(message[OFFSET_BSUCCESS] != 0));
          break;
        case CLIENTCLOSE_MESSAGE:
          mThis.raise_OnClientClose(mThis, new ClientCloseArgs(message[OFFSET_NMINUTES]));
          break;
        case LICENSEINFO_MESSAGE:
          mThis.raise_OnLicenseInfo(mThis, new LicenseInfoArgs(Module1.GetMessageString(lParam, OFFSET_SZMESSAGE)));
          break;
        case LOCALEINFO_MESSAGE:
          mThis.raise_OnLocaleInfo(mThis, new LocaleInfoArgs(message[OFFSET_NINTERNLENGTH], message[OFFSET_NCOUNTRY], Module1.GetMessageString(lParam, OFFSET_SZCITY), Module1.GetMessageString(lParam, OFFSET_SZPBX)));
          break;
      }
    }
  }
}
