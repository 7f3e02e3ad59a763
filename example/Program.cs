/*
 * A caller's view of the library: opens the first camera, sends an exposure and a region of
 * interest, takes one frame and prints what it got. Stops with the error code where a call fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using QCamManagedDriver;

/// <summary>
/// Runs one capture in the order the driver needs: load, list, open, settings, streaming and a
/// queued frame, then teardown in reverse.
/// </summary>
static class Program
{
    /// <summary>
    /// Prints the call's name with the error's enum name and number, then ends the process with
    /// exit code 1. Every line after a Check can assume that call succeeded.
    /// </summary>
    static void Check(QCamM_Err err, string call)
    {
        if (err != QCamM_Err.qerrSuccess)
        {
            Console.WriteLine("{0} failed: {1} ({2})", call, err, (int)err);
            Environment.Exit(1);
        }
    }

    static void Main()
    {
        // One region size feeds the settings, the buffer size and the divisor of the mean, so
        // these three stay in step.
        const UInt32 roiWidth = 32, roiHeight = 24;

        Check(QCam.QCamM_LoadDriver(), "QCamM_LoadDriver");
        QCamM_CamListItem[] cameras = new QCamM_CamListItem[10];
        UInt32 count = 0;
        // The array has room for 10 entries. The count comes back through ref, and only the first
        // entry is used.
        Check(QCam.QCamM_ListCameras(cameras, ref count), "QCamM_ListCameras");
        if (count == 0)
        {
            Console.WriteLine("No camera found");
            return;
        }

        IntPtr handle = IntPtr.Zero;
        UInt32 model = 0, serial = 0, format = 0;
        Check(QCam.QCamM_OpenCamera(cameras[0].cameraId, ref handle), "QCamM_OpenCamera");
        Check(QCam.QCamM_GetInfo(handle, QCamM_Info.qinfCameraType, ref model), "QCamM_GetInfo");
        Check(QCam.QCamM_GetInfo(handle, QCamM_Info.qinfSerialNumber, ref serial), "QCamM_GetInfo");

        // Binning stays at its default of 1, so the image is the region of interest.
        QCamM_SettingsEx settings = new QCamM_SettingsEx();
        // Creating comes before initializing and before every SetParam, because the settings
        // object holds no native struct until one is assigned.
        Check(QCam.QCamM_CreateCameraSettingsStruct(settings), "QCamM_CreateCameraSettingsStruct");
        Check(QCam.QCamM_InitializeCameraSettings(handle, settings), "QCamM_InitializeCameraSettings");
        Check(QCam.QCamM_SetParam(settings, QCamM_Param.qprmExposure, 12000), "QCamM_SetParam");
        Check(QCam.QCamM_SetParam(settings, QCamM_Param.qprmRoiX, 16), "QCamM_SetParam");
        Check(QCam.QCamM_SetParam(settings, QCamM_Param.qprmRoiY, 12), "QCamM_SetParam");
        Check(QCam.QCamM_SetParam(settings, QCamM_Param.qprmRoiWidth, roiWidth), "QCamM_SetParam");
        Check(QCam.QCamM_SetParam(settings, QCamM_Param.qprmRoiHeight, roiHeight), "QCamM_SetParam");
        // SetParam changes only the settings object; nothing reaches the camera until this send.
        Check(QCam.QCamM_SendSettingsToCam(handle, settings), "QCamM_SendSettingsToCam");
        // The format is read from the same settings object, so the buffer matches the settings
        // just sent.
        Check(QCam.QCamM_GetParam(settings, QCamM_Param.qprmImageFormat, ref format), "QCamM_GetParam");

        UInt32 size = ImageFunctions.QCamM_CalcImageSize(format, roiWidth, roiHeight);
        QCamM_Frame frame = new QCamM_Frame();
        frame.pBuffer = QCam.QCamM_Malloc(size);
        frame.bufferSize = size;
        QCamM_Err frameError = QCamM_Err.qerrSuccess;
        ManualResetEvent done = new ManualResetEvent(false);
        // Streaming must be on before a frame is queued, since queueing earlier gives
        // qerrNotStreaming.
        Check(QCam.QCamM_SetStreaming(handle, 1), "QCamM_SetStreaming");
        // The callback only stores its error and sets the event. Main waits on the event before it
        // reads the buffer.
        Check(QCam.QCamM_QueueFrame(handle, frame, (userPtr, userData, errcode, flags) =>
        {
            frameError = errcode;
            done.Set();
        }, IntPtr.Zero, 0), "QCamM_QueueFrame");
        if (!done.WaitOne(5000))
        {
            Console.WriteLine("No frame came back");
            return;
        }

        byte[] pixels = new byte[size];
        Marshal.Copy(frame.pBuffer, pixels, 0, pixels.Length);
        // 16-bit formats are read as two-byte samples in the machine's byte order; other formats
        // are read one byte per sample.
        bool wide = ImageFunctions.QCamM_is16bit(format);
        double sum = 0;
        for (int i = 0; i < pixels.Length; i += wide ? 2 : 1)
            sum += wide ? BitConverter.ToUInt16(pixels, i) : pixels[i];

        Console.WriteLine("Camera model: {0} ({1})", model, (QCamM_qcCameraType)model);
        Console.WriteLine("Serial number: {0}", serial);
        Console.WriteLine("Frame size: {0} bytes", size);
        Console.WriteLine("Pixel mean: {0:F1}", sum / (roiWidth * roiHeight));
        Console.WriteLine("Callback error: {0} ({1})", frameError, (int)frameError);

        // Streaming stops before the buffer is freed. The settings are released before the camera
        // closes, and the camera closes before the driver is released.
        Check(QCam.QCamM_SetStreaming(handle, 0), "QCamM_SetStreaming");
        QCam.QCamM_Free(frame.pBuffer);
        Check(QCam.QCamM_ReleaseCameraSettingsStruct(settings), "QCamM_ReleaseCameraSettingsStruct");
        Check(QCam.QCamM_CloseCamera(handle), "QCamM_CloseCamera");
        QCam.QCamM_ReleaseDriver();
    }
}
