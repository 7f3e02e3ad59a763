/*
 * Sequential-layout holders that bundle a completion callback and caller userData, one for a
 * queued frame in both native and managed form and one for a settings request.
 */
using System;
using System.Runtime.InteropServices;
using QCamManagedDriver;


[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class InternalQueueFrameStruct
{
    unsafe public QCam_Frame* frame;
    public QCamM_Frame mFrame;
    public QCamM_AsyncCallback callback;
    public IntPtr userData;
}
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public class InternalQueueSettingsStruct
{
    public QCamM_AsyncCallback callback;
    public IntPtr userData;
}
