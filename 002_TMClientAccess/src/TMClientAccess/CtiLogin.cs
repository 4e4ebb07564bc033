/*
 * CtiLogin connects managed code to an unmanaged telephony client. Its properties hold no state:
 * each read or write calls a matching Get or Set method of the class. Native notifications enter
 * through the static EvCallbackProc. That method finds the live object through the static m_This
 * and turns each message code into one of eight typed events. Each event has locked add and remove
 * accessors and a raise method that takes a snapshot of the handler list. Dispose clears the
 * native callback pointer and then frees m_hGC, and m_This must be set before any notification is
 * dispatched.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System;
using TMClientAccessArgs;


#nullable disable
namespace TMClientAccess
{
  public partial class CtiLogin : IDisposable
  {
    /// <summary>
    /// These eight fields back the events below. Each stays null until a handler is added, which is
    /// why every raise method tests for null before it invokes the field.
    /// </summary>
    private EventHandler<ConnectionStateArgs> _OnConnectionState;
    private EventHandler<MenuCommandArgs> _OnMenuCommand;
    private EventHandler<ShowPhoneListArgs> _OnShowPhoneList;
    private EventHandler<RaiseClientArgs> _OnRaiseClient;
    private EventHandler<LoginArgs> _OnLogin;
    private EventHandler<ClientCloseArgs> _OnClientClose;
    private EventHandler<LicenseInfoArgs> _OnLicenseInfo;
    private EventHandler<LocaleInfoArgs> _OnLocaleInfo;
    /// <summary>
    /// m_This is a single static field, so only one instance can receive native callbacks at a
    /// time. EvCallbackProc dereferences it directly in every event case.
    /// </summary>
    private static CtiLogin m_This;
    /// <summary>
    /// FreeGCHandles reads IsAllocated on this field to tell whether cleanup has already run. A
    /// default GCHandle is not allocated, so on an instance that never allocated this handle,
    /// FreeGCHandles returns at once.
    /// </summary>
    private GCHandle m_hGC;

    /// <summary>
    /// Clears the pointer held by the unmanaged side before the handle is freed. This ordering
    /// means the pointer is gone by the time the handle that kept this object reachable is
    /// released. A second call finds the handle freed already and leaves the pointer, which may
    /// belong to a newer instance, alone.
    /// </summary>
    private void FreeGCHandles()
    {
      if (!this.m_hGC.IsAllocated)
        return;
      Module1.g_pCBCtiLogin = 0;
      this.m_hGC.Free();
      // This keeps the instance reachable until Free has returned, so the object cannot be
      // collected partway through its own cleanup.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Nothing is cached here. Every read calls GetOptions again, so two reads can return different
    /// values if the underlying source changes.
    /// </summary>
    public uint StartOptions => this.GetOptions();

    public string ConfigFileName => this.GetIniFileName();

    /// <summary>
    /// Like the properties that follow, this pair stores nothing in the object: the setter hands
    /// the value to SetOwnerNumber and the getter asks GetOwnerNumber each time.
    /// </summary>
    public string OwnNumber
    {
      get => this.GetOwnerNumber();
      set => this.SetOwnerNumber(value);
    }

    public string OwnName
    {
      get => this.GetOwnerName();
      set => this.SetOwnerName(value);
    }

    public string ServerName
    {
      get => this.GetServerName();
      set => this.SetServerName(value);
    }

    public uint Port
    {
      get => this.GetPortNumber();
      set => this.SetPortNumber(value);
    }

    /// <summary>
    /// ClientActive and ClientCount are worked out again on every read and cannot be assigned.
    /// </summary>
    public bool ClientActive => this.IsClientActive();

    public uint ClientCount => this.GetClientCount();

    public string StartAppPath => this.GetStartAppPath();

    public string StartAppParam => this.GetStartAppParam();

    public bool ShowIcon
    {
      get => this.GetShowIcon();
      set => this.SetShowIcon(value);
    }

    /// <summary>
    /// Each of these flag properties keeps no copy, so the value read back is whatever
    /// GetAutoConnect reports, not a field set by the previous assignment.
    /// </summary>
    public bool AutoConnect
    {
      get => this.GetAutoConnect();
      set => this.SetAutoConnect(value);
    }

    public bool AssistedTelephony
    {
      get => this.GetAssistedTelephony();
      set => this.SetAssistedTelephony(value);
    }

    public bool ShowMenu
    {
      get => this.GetShowMenu();
      set => this.SetShowMenu(value);
    }

    public bool AutoLogin
    {
      get => this.GetAutoLogin();
      set => this.SetAutoLogin(value);
    }

    public bool HotKey
    {
      get => this.GetHotKey();
      set => this.SetHotKey(value);
    }

    public bool PhoneIcon
    {
      get => this.GetPhoneIcon();
      set => this.SetPhoneIcon(value);
    }

    public bool CheckConnection
    {
      get => this.GetCheckConnection();
      set => this.SetCheckConnection(value);
    }

    public bool AutoAnswer
    {
      get => this.GetAutoAnswer();
      set => this.SetAutoAnswer(value);
    }

    public bool QuickMouseDial
    {
      get => this.GetQuickMouseDial();
      set => this.SetQuickMouseDial(value);
    }

    public virtual event EventHandler<ConnectionStateArgs> OnConnectionState
    {
      // A synchronized instance accessor locks on this object, so concurrent adds and removes on
      // one instance run one at a time. Delegate.Combine builds a new delegate rather than
      // changing the old one, so a raise already in progress keeps the list it read.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnConnectionState = (EventHandler<ConnectionStateArgs>) Delegate.Combine(this._OnConnectionState, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnConnectionState = (EventHandler<ConnectionStateArgs>) Delegate.Remove(this._OnConnectionState, value);
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// The field is copied into a local before the null test, so a remove on another thread between
    /// the test and the call cannot leave a null to invoke. Handlers run on the caller's thread,
    /// and their exceptions propagate back into EvCallbackProc.
    /// </summary>
    [SpecialName]
    protected virtual void raise_OnConnectionState(object sender, ConnectionStateArgs e)
    {
      EventHandler<ConnectionStateArgs> connectionState = this._OnConnectionState;
      if (connectionState == null)
        return;
      connectionState(sender, e);
    }

    /// <summary>
    /// This follows the same locked add and remove pattern as OnConnectionState. It is raised for
    /// message code 1055.
    /// </summary>
    public virtual event EventHandler<MenuCommandArgs> OnMenuCommand
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnMenuCommand = (EventHandler<MenuCommandArgs>) Delegate.Combine(this._OnMenuCommand, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnMenuCommand = (EventHandler<MenuCommandArgs>) Delegate.Remove(this._OnMenuCommand, value);
        GC.KeepAlive(this);
      }
    }

    [SpecialName]
    protected virtual void raise_OnMenuCommand(object sender, MenuCommandArgs e)
    {
      EventHandler<MenuCommandArgs> onMenuCommand = this._OnMenuCommand;
      if (onMenuCommand == null)
        return;
      onMenuCommand(sender, e);
    }

    /// <summary>
    /// This is raised for code 1056, but only when lParam is 515. ShowPhoneListArgs is built with
    /// no values from the message.
    /// </summary>
    public virtual event EventHandler<ShowPhoneListArgs> OnShowPhoneList
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnShowPhoneList = (EventHandler<ShowPhoneListArgs>) Delegate.Combine(this._OnShowPhoneList, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnShowPhoneList = (EventHandler<ShowPhoneListArgs>) Delegate.Remove(this._OnShowPhoneList, value);
        GC.KeepAlive(this);
      }
    }

    [SpecialName]
    protected virtual void raise_OnShowPhoneList(object sender, ShowPhoneListArgs e)
    {
      EventHandler<ShowPhoneListArgs> showPhoneList = this._OnShowPhoneList;
      if (showPhoneList == null)
        return;
      showPhoneList(sender, e);
    }

    /// <summary>
    /// This is raised for code 1057. RaiseClientArgs carries nothing from wParam or lParam.
    /// </summary>
    public virtual event EventHandler<RaiseClientArgs> OnRaiseClient
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnRaiseClient = (EventHandler<RaiseClientArgs>) Delegate.Combine(this._OnRaiseClient, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnRaiseClient = (EventHandler<RaiseClientArgs>) Delegate.Remove(this._OnRaiseClient, value);
        GC.KeepAlive(this);
      }
    }

    [SpecialName]
    protected virtual void raise_OnRaiseClient(object sender, RaiseClientArgs e)
    {
      EventHandler<RaiseClientArgs> onRaiseClient = this._OnRaiseClient;
      if (onRaiseClient == null)
        return;
      onRaiseClient(sender, e);
    }

    /// <summary>
    /// OnLogin, OnClientClose, OnLicenseInfo and OnLocaleInfo use the same pattern, but none of the
    /// switch cases in EvCallbackProc raise them.
    /// </summary>
    public virtual event EventHandler<LoginArgs> OnLogin
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnLogin = (EventHandler<LoginArgs>) Delegate.Combine(this._OnLogin, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnLogin = (EventHandler<LoginArgs>) Delegate.Remove(this._OnLogin, value);
        GC.KeepAlive(this);
      }
    }

    [SpecialName]
    protected virtual void raise_OnLogin(object sender, LoginArgs e)
    {
      EventHandler<LoginArgs> onLogin = this._OnLogin;
      if (onLogin == null)
        return;
      onLogin(sender, e);
    }

    public virtual event EventHandler<ClientCloseArgs> OnClientClose
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnClientClose = (EventHandler<ClientCloseArgs>) Delegate.Combine(this._OnClientClose, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnClientClose = (EventHandler<ClientCloseArgs>) Delegate.Remove(this._OnClientClose, value);
        GC.KeepAlive(this);
      }
    }

    [SpecialName]
    protected virtual void raise_OnClientClose(object sender, ClientCloseArgs e)
    {
      EventHandler<ClientCloseArgs> onClientClose = this._OnClientClose;
      if (onClientClose == null)
        return;
      onClientClose(sender, e);
    }

    /// <summary>
    /// This accessor pair, like every other, calls GC.KeepAlive after the assignment so the
    /// instance stays reachable until the combined delegate is stored.
    /// </summary>
    public virtual event EventHandler<LicenseInfoArgs> OnLicenseInfo
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnLicenseInfo = (EventHandler<LicenseInfoArgs>) Delegate.Combine(this._OnLicenseInfo, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnLicenseInfo = (EventHandler<LicenseInfoArgs>) Delegate.Remove(this._OnLicenseInfo, value);
        GC.KeepAlive(this);
      }
    }

    [SpecialName]
    protected virtual void raise_OnLicenseInfo(object sender, LicenseInfoArgs e)
    {
      EventHandler<LicenseInfoArgs> onLicenseInfo = this._OnLicenseInfo;
      if (onLicenseInfo == null)
        return;
      onLicenseInfo(sender, e);
    }

    public virtual event EventHandler<LocaleInfoArgs> OnLocaleInfo
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this._OnLocaleInfo = (EventHandler<LocaleInfoArgs>) Delegate.Combine(this._OnLocaleInfo, value);
        GC.KeepAlive(this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this._OnLocaleInfo = (EventHandler<LocaleInfoArgs>) Delegate.Remove(this._OnLocaleInfo, value);
        GC.KeepAlive(this);
      }
    }

    [SpecialName]
    protected virtual void raise_OnLocaleInfo(object sender, LocaleInfoArgs e)
    {
      EventHandler<LocaleInfoArgs> onLocaleInfo = this._OnLocaleInfo;
      if (onLocaleInfo == null)
        return;
      onLocaleInfo(sender, e);
    }

    /// <summary>
    /// Native callback entry point. It is static, so it reaches the instance only through m_This,
    /// which must be set before any notification arrives. uMsg is shifted down by 1045, so case n
    /// handles code 1045 + n. For example, 1055 lands on case 10 (menu command) and 1057 on case 12
    /// (raise client). Codes below 1045, or above int.MaxValue once cast, go negative and match no
    /// case, so they are ignored.
    /// </summary>
    private static void EvCallbackProc(uint uMsg, ulong wParam, long lParam)
    {
      switch ((int) uMsg - 1045)
      {
        case 0:
          // Code 1045 passes only lParam on to the network message translator. wParam is not
          // used here.
          CtiLogin.TranslateNetworkMessage(lParam);
          break;
        // Codes 1046 and 1047 both raise OnConnectionState and differ only in the value passed.
        // Code 1046 gives 255 and code 1047 gives 65535, so handlers tell the two apart by that
        // number.
        case 1:
          CtiLogin mThis1 = CtiLogin.m_This;
          mThis1.raise_OnConnectionState(mThis1, new ConnectionStateArgs(byte.MaxValue));
          break;
        case 2:
          CtiLogin mThis2 = CtiLogin.m_This;
          // The same OnConnectionState handlers receive this call. The sender is m_This rather
          // than anything taken from the message.
          mThis2.raise_OnConnectionState(mThis2, new ConnectionStateArgs(ushort.MaxValue));
          break;
        case 3:
        case 4:
        case 5:
        case 6:
        case 7:
        case 8:
        case 9:
          // Codes 1048 through 1054 are matched and then ignored on purpose, so they raise no
          // event.
          break;
        case 10:
          // For example, a wParam of 0x1_0000_0007 reaches the handler as command 7, because the
          // upper 32 bits are dropped.
          CtiLogin mThis3 = CtiLogin.m_This;
          // The cast keeps only the low 32 bits of wParam as the menu command id.
          mThis3.raise_OnMenuCommand(mThis3, new MenuCommandArgs((uint) wParam));
          break;
        case 11:
          // The phone list event fires only when lParam equals 515. Any other lParam under code
          // 1056 is dropped silently.
          if (lParam != 515L)
            break;
          CtiLogin mThis4 = CtiLogin.m_This;
          mThis4.raise_OnShowPhoneList(mThis4, new ShowPhoneListArgs());
          break;
        case 12:
          CtiLogin mThis5 = CtiLogin.m_This;
          // Code 1057 raises OnRaiseClient whatever wParam and lParam hold.
          mThis5.raise_OnRaiseClient(mThis5, new RaiseClientArgs());
          break;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private bool GetQuickMouseDial() => false;

    private void SetQuickMouseDial([MarshalAs(UnmanagedType.U1)] bool value)
    {
    }

    /// <summary>
    /// Handles are released only on the explicit disposing path (disposing is true). A call with
    /// false does nothing.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
        this.FreeGCHandles();
    }

    public void Dispose()
    {
      // Passing true takes the path that actually releases the native pointer and the handle.
      this.Dispose(true);
      // SuppressFinalize tells the runtime to skip finalization for this object, since the cleanup
      // has already been done here.
      GC.SuppressFinalize(this);
      // This keeps the object reachable until SuppressFinalize has returned, so the runtime cannot
      // queue its finalizer in the meantime.
      GC.KeepAlive(this);
    }
  }
}
