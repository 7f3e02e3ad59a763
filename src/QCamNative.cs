/*
 * The native driver's types, in its own layout, for the imports in Module1. Every use casts the
 * enums by value to or from their managed QCamM_ twins, so they name no members. QCam_SettingsEx
 * starts like QCam_Settings, because the driver reads its address as a QCam_Settings*.
 */
using System.Runtime.InteropServices;

internal enum QCam_Err { }
internal enum QCam_Param { }
internal enum QCam_ParamS32 { }
internal enum QCam_Param64 { }
internal enum QCam_Info { }
internal enum QCam_qcBayerInterp { }

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct QCam_Settings
{
    public uint size;
    public fixed uint _private_data[64];
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct QCam_SettingsEx
{
    public uint size;
    public fixed uint _private_data[64];
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct QCam_Frame
{
    public void* pBuffer;
    public uint bufferSize;
    public uint format;
    public uint width;
    public uint height;
    public uint size;
    public ushort bits;
    public ushort frameNumber;
    public uint bayerPattern;
    public uint errorCode;
    public uint timeStamp;
    public fixed uint _reserved[8];
}

[StructLayout(LayoutKind.Sequential)]
internal struct QCam_CamListItem
{
    public uint cameraId;
    public uint cameraType;
    public uint uniqueId;
    public uint isOpen;
}

/// <summary>
/// The driver's completion and unplug callback; Module1's Internal*Callback methods have this form.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void QCam_AsyncCallback(void* userPtr, uint userData, QCam_Err errcode, uint flags);
