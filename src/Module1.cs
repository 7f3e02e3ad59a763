/*
 * Declares P/Invoke bindings to the native QCamDriver library and to the C runtime's malloc and
 * free, plus three static trampolines that the driver's asynchronous callbacks can land on.
 * Camera-level calls take an opaque void* handle as their first argument, while parameter calls
 * operate on a QCam_Settings block the caller owns. Most driver entries report status as a
 * QCam_Err value rather than by throwing. Each trampoline treats its userPtr as an unmanaged copy
 * of a managed struct, rebuilds that struct with Marshal.PtrToStructure and forwards to the
 * managed QCamM_AsyncCallback it holds, casting the native error code to QCamM_Err along the way.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal class Module1
{
	/// <summary>
	/// Every binding here uses Cdecl, so the caller pops the arguments. SetLastError makes the
	/// runtime capture the native error value right after the call, for Marshal.GetLastWin32Error.
	/// SuppressUnmanagedCodeSecurity skips the per-call unmanaged-code permission stack walk under
	/// .NET Framework code access security.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamSparseTable(QCam_Settings* p0, QCam_Param p1, uint* p2, int* p3);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsSparseTableS32(QCam_Settings* p0, QCam_ParamS32 p1);

	/// <summary>
	/// AllocateObject and malloc both bind the C runtime malloc entry point. Memory from either one
	/// can therefore be released with delete or FreeBlock, which both bind free. Memory from any
	/// other allocator must not be passed to those two.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateObject(ulong p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_PostProcessSingleFrame(void* p0, QCam_Settings* p1, QCam_Frame* p2, QCam_Frame* p3);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_ReadDefaultSettings(void* p0, QCam_Settings* p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamSparseTable64(QCam_Settings* p0, QCam_Param64 p1, ulong* p2, int* p3);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetSerialString(void* p0, sbyte* p1, uint p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsParamSupported(void* p0, QCam_Param p1);

	/// <summary>
	/// The three ushort pointers are out parameters that the native side writes through, so each
	/// must point at writable storage such as a local taken with &amp;.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_LibVersion(ushort* p0, ushort* p1, ushort* p2);

	/// <summary>
	/// All camera and settings calls below go through this library, so this entry is called before
	/// them and QCam_ReleaseDriver after the last of them.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern QCam_Err QCam_LoadDriver();

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamS32(QCam_Settings* p0, QCam_ParamS32 p1, int* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsParamS32Supported(void* p0, QCam_ParamS32 p1);

	/// <summary>
	/// QCam_SettingsEx is set up here and by QCam_CreateCameraSettingsStruct, and released through
	/// QCam_ReleaseCameraSettingsStruct. Any cleanup the driver does for it therefore happens only
	/// through that release call.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_InitializeCameraSettings(void* p0, QCam_SettingsEx* p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParam64Min(QCam_Settings* p0, QCam_Param64 p1, ulong* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetCameraModelString(void* p0, sbyte* p1, uint p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_PreflightSettings(void* p0, QCam_Settings* p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsParam64Supported(void* p0, QCam_Param64 p1);

	/// <summary>
	/// Returns nothing, so a failure during release cannot be seen from managed code.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void QCam_ReleaseDriver();

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_SendSettingsToCam(void* p0, QCam_Settings* p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamMin(QCam_Settings* p0, QCam_Param p1, uint* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_ListCameras(QCam_CamListItem* p0, uint* p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_ReadSettingsFromCam(void* p0, QCam_Settings* p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_WhiteBalance(QCam_Settings* p0, uint p1, uint p2, uint p3, uint p4);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamS32Max(QCam_Settings* p0, QCam_ParamS32 p1, int* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_Version(ushort* p0, ushort* p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsRangeTable(QCam_Settings* p0, QCam_Param p1);

	/// <summary>
	/// delete and FreeBlock are two names for the same C runtime free entry point.
	/// InternalFrameCallback uses delete to release native frames.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamS32Min(QCam_Settings* p0, QCam_ParamS32 p1, int* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsSparseTable(QCam_Settings* p0, QCam_Param p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_SetParamS32(QCam_Settings* p0, QCam_ParamS32 p1, int p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsRangeTable64(QCam_Settings* p0, QCam_Param64 p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_ReleaseCameraSettingsStruct(QCam_SettingsEx* p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetInfo(void* p0, QCam_Info p1, uint* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_Trigger(void* p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_CreateCameraSettingsStruct(QCam_SettingsEx* p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_SetParam(QCam_Settings* p0, QCam_Param p1, uint p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_SetStreaming(void* p0, uint p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamSparseTableS32(QCam_Settings* p0, QCam_ParamS32 p1, int* p2, int* p3);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_AutoExpose(QCam_Settings* p0, uint p1, uint p2, uint p3, uint p4);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_Abort(void* p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsSparseTable64(QCam_Settings* p0, QCam_Param64 p1);

	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* malloc(ulong p0);

	/// <summary>
	/// Writes an opaque void* through p1. That is the value the camera-level calls here take as
	/// their void* p0, and QCam_CloseCamera takes it too.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_OpenCamera(uint p0, void** p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GrabFrame(void* p0, QCam_Frame* p1);

	/// <summary>
	/// Releases only blocks obtained through the C runtime malloc bindings above, AllocateObject or
	/// malloc.
	/// </summary>
	[DllImport("libc", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeBlock(void* p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_IsRangeTableS32(QCam_Settings* p0, QCam_ParamS32 p1);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_SetParam64(QCam_Settings* p0, QCam_Param64 p1, ulong p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParam64Max(QCam_Settings* p0, QCam_Param64 p1, ulong* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParamMax(QCam_Settings* p0, QCam_Param p1, uint* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParam64(QCam_Settings* p0, QCam_Param64 p1, ulong* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_GetParam(QCam_Settings* p0, QCam_Param p1, uint* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_CloseCamera(void* p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_TranslateSettings(void* p0, QCam_Settings* p1);

	/// <summary>
	/// The native function returns a one-byte bool. MarshalAs U1 makes the marshaler read exactly
	/// that byte. The default bool marshaling reads a four-byte BOOL and could pick up stray bytes
	/// as true.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool QCam_isBayer(uint p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool QCam_isColor(uint p0);

	/// <summary>
	/// Returns the size directly as a uint rather than a QCam_Err, so there is no status code to
	/// check on this call.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint QCam_CalcImageSize(uint p0, uint p1, uint p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_BayerZoomVert(byte p0, QCam_Frame* p1, QCam_Frame* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool QCam_isMonochrome(uint p0);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool QCam_is16bit(uint p0);

	/// <summary>
	/// Declared void, so conversion failures are not reported back to the caller.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void QCam_BayerToRgb(QCam_qcBayerInterp p0, QCam_Frame* p1, QCam_Frame* p2);

	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool QCam_is3Color(uint p0);

	/// <summary>
	/// Bound from QCamDriver rather than from a system library, so the driver must export it under
	/// this name or the call fails at first use.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	/// <summary>
	/// Queues frame p1 on camera p0. The driver calls p2 with p3 and p4 when the frame completes.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_QueueFrame(void* p0, QCam_Frame* p1, QCam_AsyncCallback p2, void* p3, uint p4);

	/// <summary>
	/// Queues settings p1 for camera p0. The driver calls p2 with p3 and p4 once they are applied.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_QueueSettings(void* p0, QCam_Settings* p1, QCam_AsyncCallback p2, void* p3, uint p4);

	/// <summary>
	/// The driver calls p0 with p1, and the camera id as userData, when a camera is unplugged.
	/// </summary>
	[DllImport("QCamDriver", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QCam_Err QCam_RegisterUnpluggedCallback(QCam_AsyncCallback p0, void* p1);

	/// <summary>
	/// Target for the unplugged notification. userPtr must point at memory laid out as an
	/// InternalQueueSettingsStruct, the same layout the settings trampoline reads.
	/// </summary>
	internal unsafe static void InternalUnpluggedCallback(void* userPtr, uint userData, QCam_Err errcode, uint flags)
	{
		// A fresh instance is needed because the object form of PtrToStructure fills an existing
		// object. That form requires a class with sequential or explicit layout, not a struct.
		InternalQueueSettingsStruct internalQueueSettingsStruct = new InternalQueueSettingsStruct();
		// Copies the unmanaged block into the managed object without freeing it. The block stays
		// owned by whoever registered it and must stay alive for as long as the driver can fire
		// this callback.
		Marshal.PtrToStructure((System.IntPtr)userPtr, (object)internalQueueSettingsStruct);
		nint delegateData = internalQueueSettingsStruct.userData;
		// Unlike the settings trampoline, this forwards on any flags value, including 0. The cast
		// keeps the numeric value, so QCamM_Err must mirror QCam_Err member for member.
		internalQueueSettingsStruct.callback.Invoke(delegateData, userData, (QCamManagedDriver.QCamM_Err)errcode, flags);
	}

	/// <summary>
	/// Target for the frame completion that QCam_QueueFrame sets up. userPtr arrives as the p3
	/// given to that call and must point at a marshaled InternalQueueFrameStruct. userData is that
	/// call's p4, passed through unchanged.
	/// </summary>
	internal unsafe static void InternalFrameCallback(void* userPtr, uint userData, QCam_Err errcode, uint flags)
	{
		// Rebuilt on each call, so no state is kept between frames; everything the trampoline
		// needs comes from the block at userPtr.
		InternalQueueFrameStruct internalQueueFrameStruct = new InternalQueueFrameStruct();
		Marshal.PtrToStructure((System.IntPtr)userPtr, (object)internalQueueFrameStruct);
		// frame is the native QCam_Frame the driver filled. Because delete below hands it to the C
		// runtime free, it must have been obtained through AllocateObject or malloc.
		QCam_Frame* frame = internalQueueFrameStruct.frame;
		QCamManagedDriver.QCamM_AsyncCallback callback = internalQueueFrameStruct.callback;
		nint delegateData = internalQueueFrameStruct.userData;
		// Only flags equal to 1 triggers the copy and the free. For example, flags 1 copies, frees
		// and then calls back, while flags 0 or 2 only calls back, leaving frame untouched and
		// unfreed here.
		if (flags == 1)
		{
			// The copy into the managed frame must happen before delete. Reading frame after it is
			// freed would touch released memory.
			QCamManagedDriver.QCamUtils.shallowCpyNatFrameToMngFrame(internalQueueFrameStruct.mFrame, frame);
			// Frees only the QCam_Frame block at frame itself. The struct fields are not walked,
			// so nothing they point to is released here.
			delete(frame);
		}
		// Runs on every path after the flags check. In the flags 1 case the managed frame is
		// already filled in by the time the caller's delegate sees it.
		callback.Invoke(delegateData, userData, (QCamManagedDriver.QCamM_Err)errcode, flags);
	}

	/// <summary>
	/// Target for QCam_QueueSettings completion. userPtr is that call's p3 and must hold a
	/// marshaled InternalQueueSettingsStruct, while userData echoes its p4.
	/// </summary>
	internal unsafe static void InternalSettingsCallback(void* userPtr, uint userData, QCam_Err errcode, uint flags)
	{
		InternalQueueSettingsStruct internalQueueSettingsStruct = new InternalQueueSettingsStruct();
		Marshal.PtrToStructure((System.IntPtr)userPtr, (object)internalQueueSettingsStruct);
		nint delegateData = internalQueueSettingsStruct.userData;
		// A flags value of 0 drops the notification without calling the managed delegate at all.
		// For example, flags 0 does nothing, while flags 1 or any other nonzero value forwards
		// with the error code cast to QCamM_Err.
		if (flags != 0)
		{
			internalQueueSettingsStruct.callback.Invoke(delegateData, userData, (QCamManagedDriver.QCamM_Err)errcode, flags);
		}
	}
}
