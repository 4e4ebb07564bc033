/*++

Module Name:

    TMServerAccessTorleTiaFuncs.cs

Abstract:

    module functions of the TM server access: the callback slots, the string helpers and the
    calls into the TM server
--*/

using System;
using System.Runtime.InteropServices;

/// <summary>
/// module functions shared by the classes of the TM server access
/// </summary>
internal static unsafe class TMServerAccessTorleTiaFuncs
{
	#region Class specific constants

	/// <summary>native library of the TM server</summary>
	private const string TMSERVER = "TMServer";

	#endregion

	#region Class variables

	/// <summary>native address of Telephony's callback, 0 when there is none</summary>
	internal static long g_pCBTelephony;

	/// <summary>native address of ClientCom's callback, 0 when there is none</summary>
	internal static long g_pCBClientCom;

	/// <summary>native address of CtiConvert's callback, 0 when there is none</summary>
	internal static long g_pCBCtiConvert;

	/// <summary>native address of PBXInfo's callback, 0 when there is none</summary>
	internal static long g_pCBPBXInfo;

	#endregion

	#region ConstructionDestruction

	/// <summary>
	/// registers the notification procedure with the TM server before the first slot is used
	/// </summary>
	static TMServerAccessTorleTiaFuncs()
	{
		CTI_RegisterCallback(&NotificationProc);
	}

	#endregion

	#region Methods

	/// <summary>
	/// keeps the callback alive in hGC and returns its native address for a callback slot
	/// </summary>
	internal static long KeepCallback(DelDataCallbackProc callback, ref GCHandle hGC)
	{
		hGC = GCHandle.Alloc(callback);
		return (long) Marshal.GetFunctionPointerForDelegate(callback);
	}

	/// <summary>
	/// turns the null-terminated ANSI string field at the given address of the event data into a
	/// managed string
	/// </summary>
	internal static string GetWideResult(sbyte* pszField)
	{
		return new string(pszField);
	}

	/// <summary>
	/// frees a native buffer
	/// </summary>
	internal static void FreeNative(void* pBuffer)
	{
		NativeMemory.Free(pBuffer);
	}

	#endregion

	#region EventCallbackProcedure (unmanaged callback!)

	/// <summary>
	/// called by the TM server for each notification; hands it on to every registered callback
	/// </summary>
	/// <param name="APMIdentifr">identifier of the TMServer event</param>
	/// <param name="APMData">A unmanaged pointer to data send from the TMServer</param>
	[UnmanagedCallersOnly]
	private static void NotificationProc(uint APMIdentifr, void* APMData)
	{
		Notify(g_pCBTelephony, APMIdentifr, APMData);
		Notify(g_pCBClientCom, APMIdentifr, APMData);
		Notify(g_pCBCtiConvert, APMIdentifr, APMData);
		Notify(g_pCBPBXInfo, APMIdentifr, APMData);
	}

	private static void Notify(long pCallback, uint APMIdentifr, void* APMData)
	{
		if (pCallback != 0)
		{
			((delegate* unmanaged<uint, void*, void>) pCallback)(APMIdentifr, APMData);
		}
	}

	#endregion

	#region TM server functions

	[DllImport(TMSERVER)]
	private static extern void CTI_RegisterCallback(delegate* unmanaged<uint, void*, void> pCallback);

	[DllImport(TMSERVER)]
	internal static extern int CTI_GetLicenseCount();

	[DllImport(TMSERVER)]
	internal static extern uint CTI_GetTMServiceStatus();

	[DllImport(TMSERVER)]
	internal static extern void CTI_GetAllUserCallStates();

	[DllImport(TMSERVER)]
	internal static extern void CTI_GetPBXLoginLines();

	#endregion
}
