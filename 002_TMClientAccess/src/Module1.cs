using System;
using System.Runtime.InteropServices;

/// <summary>
/// Callback of the client engine: a window message with its two parameters.
/// </summary>
internal delegate void DelMessageCallbackProc(uint uMsg, ulong wParam, long lParam);

/// <summary>
/// Module functions shared by CtiLogin and Telephony: the callback slots, the string helpers and
/// the calls into the client engine.
/// </summary>
internal static unsafe class Module1
{
	private const string ENGINE = "TMClientEngine";

	/// <summary>
	/// Native address of CtiLogin's callback, 0 when there is none.
	/// </summary>
	internal static long g_pCBCtiLogin;

	/// <summary>
	/// Native address of Telephony's callback, 0 when there is none.
	/// </summary>
	internal static long g_pCBTelephony;

	/// <summary>
	/// Registers the message procedure with the client engine before the first slot is used.
	/// </summary>
	static Module1()
	{
		TMC_RegisterCallback(&MessageProc);
	}

	/// <summary>
	/// Keeps the callback alive in hGC and returns its native address for a callback slot.
	/// </summary>
	internal static long KeepCallback(DelMessageCallbackProc callback, ref GCHandle hGC)
	{
		hGC = GCHandle.Alloc(callback);
		return (long)Marshal.GetFunctionPointerForDelegate(callback);
	}

	/// <summary>
	/// Frees a native ANSI buffer.
	/// </summary>
	internal static void FreeNative(sbyte* pBuffer)
	{
		NativeMemory.Free(pBuffer);
	}

	/// <summary>
	/// The null-terminated ANSI string at the given offset, counted in 32 bit values, of the
	/// network message at lParam.
	/// </summary>
	internal static string GetMessageString(long lParam, int nOffset)
	{
		return new string((sbyte*)lParam + nOffset * sizeof(int));
	}

	/// <summary>
	/// The client engine's text value of the given name.
	/// </summary>
	internal static string GetText(string name)
	{
		sbyte* value = TMC_GetValue(name);
		try
		{
			return new string(value);
		}
		finally
		{
			FreeNative(value);
		}
	}

	internal static void SetText(string name, string value)
	{
		TMC_SetValue(name, value);
	}

	/// <summary>
	/// The client engine's number of the given name; a flag is a number that is not 0.
	/// </summary>
	internal static uint GetNumber(string name)
	{
		uint.TryParse(GetText(name), out uint value);
		return value;
	}

	internal static void SetNumber(string name, uint value)
	{
		TMC_SetValue(name, value.ToString());
	}

	internal static bool GetFlag(string name)
	{
		return GetNumber(name) != 0;
	}

	internal static void SetFlag(string name, bool value)
	{
		SetNumber(name, value ? 1u : 0u);
	}

	/// <summary>
	/// Called by the client engine for each message; hands it on to every registered callback.
	/// </summary>
	[UnmanagedCallersOnly]
	private static void MessageProc(uint uMsg, ulong wParam, long lParam)
	{
		Notify(g_pCBCtiLogin, uMsg, wParam, lParam);
		Notify(g_pCBTelephony, uMsg, wParam, lParam);
	}

	private static void Notify(long pCallback, uint uMsg, ulong wParam, long lParam)
	{
		if (pCallback != 0)
		{
			((delegate* unmanaged<uint, ulong, long, void>)pCallback)(uMsg, wParam, lParam);
		}
	}

	[DllImport(ENGINE)]
	private static extern void TMC_RegisterCallback(delegate* unmanaged<uint, ulong, long, void> pCallback);

	[DllImport(ENGINE)]
	private static extern sbyte* TMC_GetValue(string name);

	[DllImport(ENGINE)]
	private static extern void TMC_SetValue(string name, string value);
}
