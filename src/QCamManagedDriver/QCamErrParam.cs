/*
 * Numbers the driver's error codes and its signed 32-bit and 64-bit settings keys, and declares the
 * callback that queued frames, queued settings and unplug notices call. The error and key values
 * match the native driver's, because QCam's wrappers cast them by value.
 */
using System;

namespace QCamManagedDriver
{
    public enum QCamM_Err
    {
        qerrSuccess = 0,
        qerrNotSupported = 1,
        qerrInvalidValue = 2,
        qerrBadSettings = 3,
        qerrDriverNotLoaded = 4,
        qerrInvalidHandle = 5,
        qerrInvalidCameraId = 6,
        qerrBufferTooSmall = 7,
        qerrQueueFull = 8,
        qerrCancelled = 9,
        qerrNotStreaming = 10,
        qerrUnplugged = 11
    }

    public enum QCamM_ParamS32
    {
        qprmS32AbsoluteOffset = 0
    }

    public enum QCamM_Param64
    {
        qprm64TriggerDelay = 0	// (nS)
    }

    /// <summary>
    /// userPtr is the caller's own data given when the call was queued or registered; userData and
    /// flags come from the driver.
    /// </summary>
    public delegate void QCamM_AsyncCallback(IntPtr userPtr, UInt32 userData, QCamM_Err errcode, UInt32 flags);
}
