/*
 * Provides static pass-through wrappers over the native QCam driver functions. Each wrapper turns
 * the IntPtr camera handle into a void* and a QCamM_SettingsEx into its pNatSetEx pointer, then
 * calls Module1. It casts the native QCam_Err result to QCamM_Err without checking it. The
 * settings calls all share the native struct behind one QCamM_SettingsEx, so that pointer must be
 * set before any of them. QCamM_ReleaseCameraSettingsStruct must follow the last of them, because
 * it frees the struct and nulls the pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QCamManagedDriver
{
    public unsafe class QCam
    {
        public QCam() {}

        static public QCamM_Err QCamM_LoadDriver()
        {
            return (QCamM_Err)Module1.QCam_LoadDriver();
        }


        static public void QCamM_ReleaseDriver()
        {
            Module1.QCam_ReleaseDriver();
        }


        /// <summary>
        /// Lists up to pList.Length cameras into new items of pList; pNumberInList comes back with
        /// the number of cameras the driver found.
        /// </summary>
        static public QCamM_Err QCamM_ListCameras(QCamM_CamListItem[] pList, ref UInt32 pNumberInList)
        {
            QCam_CamListItem* list = stackalloc QCam_CamListItem[pList.Length];
            UInt32 number = (UInt32)pList.Length;
            QCam_Err ret = Module1.QCam_ListCameras(list, &number);

            for (int i = 0; i < pList.Length && i < number; i++)
            {
                pList[i] = new QCamM_CamListItem();
                pList[i].cameraId = list[i].cameraId;
                pList[i].cameraType = list[i].cameraType;
                pList[i].uniqueId = list[i].uniqueId;
                pList[i].isOpen = list[i].isOpen;
            }
            pNumberInList = number;
            return (QCamM_Err)ret;
        }

        static public QCamM_Err QCamM_OpenCamera(UInt32 cameraId, ref IntPtr handle)
        {
            fixed (IntPtr* pHandle = &handle)
            {
                return (QCamM_Err)Module1.QCam_OpenCamera(cameraId, (void**)pHandle);
            }
        }

        static public QCamM_Err QCamM_GetInfo(IntPtr handle, QCamM_Info infoKey, ref UInt32 value)
        {
            fixed (UInt32* pValue = &value)
            {
                return (QCamM_Err)Module1.QCam_GetInfo((void*)handle, (QCam_Info)infoKey, pValue);
            }
        }

        static public QCamM_Err QCamM_CloseCamera(IntPtr handle)
        {
            // The IntPtr is reinterpreted, not checked; IntPtr.Zero reaches the driver as a null
            // pointer.
            return (QCamM_Err)Module1.QCam_CloseCamera((void*)handle);
        }

        /// <summary>
        /// Allocates the native struct behind pSettings; QCamM_ReleaseCameraSettingsStruct or
        /// Dispose frees it.
        /// </summary>
        static public QCamM_Err QCamM_CreateCameraSettingsStruct(QCamM_SettingsEx pSettings)
        {
            pSettings.pNatSetEx = (QCam_SettingsEx*)Module1.AllocateObject((ulong)sizeof(QCam_SettingsEx));
            return (QCamM_Err)Module1.QCam_CreateCameraSettingsStruct(pSettings.pNatSetEx);
        }

        /// <summary>
        /// Deletes and nulls the pointer whatever the driver returns, so the struct is gone even
        /// when an error code comes back. A later Dispose of the same object then finds null and
        /// skips its own release.
        /// </summary>
        static public QCamM_Err QCamM_ReleaseCameraSettingsStruct(QCamM_SettingsEx pSettings)
        {
            QCam_Err ret = Module1.QCam_ReleaseCameraSettingsStruct(pSettings.pNatSetEx);
            Module1.delete(pSettings.pNatSetEx);
            pSettings.pNatSetEx = null;
            return (QCamM_Err)ret;
        }

        static public QCamM_Err QCamM_InitializeCameraSettings(IntPtr handle, QCamM_SettingsEx pSettings)
        {
            // Passes the pointer with its own extended type, while the calls below cast the same
            // address to QCam_Settings*. The cast changes only the pointer's static type, not the
            // address.
            return (QCamM_Err)Module1.QCam_InitializeCameraSettings((void *)handle, pSettings.pNatSetEx);
        }


        static public QCamM_Err QCamM_ReadDefaultSettings(IntPtr handle, QCamM_SettingsEx pSettings)
        {
            return (QCamM_Err)Module1.QCam_ReadDefaultSettings((void*)handle, 
                                                                    (QCam_Settings *)pSettings.pNatSetEx);
        }

        static public QCamM_Err QCamM_ReadSettingsFromCam(IntPtr handle, QCamM_SettingsEx pSettings)
        {
            return (QCamM_Err)Module1.QCam_ReadSettingsFromCam((void*)handle,
                                                                    (QCam_Settings*)pSettings.pNatSetEx);
        }

        static public QCamM_Err QCamM_PreflightSettings(IntPtr handle, QCamM_SettingsEx pSettings)
        {
            return (QCamM_Err)Module1.QCam_PreflightSettings((void*)handle,
                                                                    (QCam_Settings*)pSettings.pNatSetEx);
        }

        static public QCamM_Err QCamM_SendSettingsToCam(IntPtr handle, QCamM_SettingsEx pSettings)
        {
            return (QCamM_Err)Module1.QCam_SendSettingsToCam((void*)handle,
                                                                    (QCam_Settings*)pSettings.pNatSetEx);
        }

        static public QCamM_Err QCamM_TranslateSettings(IntPtr handle, QCamM_SettingsEx pSettings)
        {
            return (QCamM_Err)Module1.QCam_TranslateSettings((void*)handle,
                                                                    (QCam_Settings*)pSettings.pNatSetEx);
        }

        static public QCamM_Err QCamM_GetParam(QCamM_SettingsEx pSettings, QCamM_Param paramKey, ref UInt32 value)
        {
            fixed (UInt32* pValue = &value)
            {
                return (QCamM_Err)Module1.QCam_GetParam((QCam_Settings*)pSettings.pNatSetEx, (QCam_Param)paramKey, pValue);
            }
        }

        static public QCamM_Err QCamM_GetParamS32(QCamM_SettingsEx pSettings, QCamM_ParamS32 paramKey, ref Int32 value)
        {
            fixed (Int32* pValue = &value)
            {
                return (QCamM_Err)Module1.QCam_GetParamS32((QCam_Settings*)pSettings.pNatSetEx, (QCam_ParamS32)paramKey, pValue);
            }
        }

        static public QCamM_Err QCamM_GetParam64(QCamM_SettingsEx pSettings, QCamM_Param64 paramKey, ref UInt64 value)
        {
            fixed (UInt64* pValue = &value)
            {
                return (QCamM_Err)Module1.QCam_GetParam64((QCam_Settings*)pSettings.pNatSetEx, (QCam_Param64)paramKey, pValue);
            }
        }

        /// <summary>
        /// Takes no camera handle, so this call acts only on the settings struct passed in. The
        /// handle-taking calls such as QCamM_SendSettingsToCam are the ones given a camera.
        /// </summary>
        static public QCamM_Err QCamM_SetParam(QCamM_SettingsEx Settings, QCamM_Param paramKey, UInt32 Value)
        {
            return (QCamM_Err)Module1.QCam_SetParam((QCam_Settings *)Settings.pNatSetEx, 
                                                            (QCam_Param)paramKey, Value);
        }

        /// <summary>
        /// The 64-bit and signed 32-bit setters follow the same pattern. Their parameter types keep
        /// each key enum paired with its own setter, and the enum cast keeps the integer value.
        /// </summary>
        static public QCamM_Err QCamM_SetParam64(QCamM_SettingsEx Settings, QCamM_Param64 paramKey, UInt64 Value)
        {
            return (QCamM_Err)Module1.QCam_SetParam64((QCam_Settings*)Settings.pNatSetEx,
                                                            (QCam_Param64)paramKey, Value);
        }

        static public QCamM_Err QCamM_SetParamS32(QCamM_SettingsEx Settings, QCamM_ParamS32 paramKey, Int32 Value)
        {
            return (QCamM_Err)Module1.QCam_SetParamS32((QCam_Settings*)Settings.pNatSetEx,
                                                            (QCam_ParamS32)paramKey, Value);
        }


        /// <summary>
        /// The result is the driver's error code cast to QCamM_Err, not a bool; callers compare it
        /// against QCamM_Err members themselves.
        /// </summary>
        static public QCamM_Err QCamM_IsSparseTable(QCamM_SettingsEx pSettings, QCamM_Param paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsSparseTable((QCam_Settings*)pSettings.pNatSetEx, (QCam_Param)paramKey);
        }

        static public QCamM_Err QCamM_IsSparseTableS32(QCamM_SettingsEx pSettings, QCamM_ParamS32 paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsSparseTableS32((QCam_Settings*)pSettings.pNatSetEx, (QCam_ParamS32)paramKey);
        }

        static public QCamM_Err QCamM_IsSparseTable64(QCamM_SettingsEx pSettings, QCamM_Param64 paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsSparseTable64((QCam_Settings*)pSettings.pNatSetEx, (QCam_Param64)paramKey);
        }

        static public QCamM_Err QCamM_IsRangeTable(QCamM_SettingsEx pSettings, QCamM_Param paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsRangeTable((QCam_Settings*)pSettings.pNatSetEx, (QCam_Param)paramKey);
        }

        static public QCamM_Err QCamM_IsRangeTableS32(QCamM_SettingsEx pSettings, QCamM_ParamS32 paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsRangeTableS32((QCam_Settings*)pSettings.pNatSetEx, (QCam_ParamS32)paramKey);
        }

        static public QCamM_Err QCamM_IsRangeTable64(QCamM_SettingsEx pSettings, QCamM_Param64 paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsRangeTable64((QCam_Settings*)pSettings.pNatSetEx, (QCam_Param64)paramKey);
        }

        /// <summary>
        /// These supported-queries take the camera handle and no settings struct, so they need no
        /// pNatSetEx to be set.
        /// </summary>
        static public QCamM_Err QCamM_IsParamSupported(IntPtr handle, QCamM_Param paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsParamSupported((void*)handle, (QCam_Param)paramKey);
        }

        static public QCamM_Err QCamM_IsParamS32Supported(IntPtr handle, QCamM_ParamS32 paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsParamS32Supported((void*)handle, (QCam_ParamS32)paramKey);
        }

        static public QCamM_Err QCamM_IsParam64Supported(IntPtr handle, QCamM_Param64 paramKey)
        {
            return (QCamM_Err)Module1.QCam_IsParam64Supported((void*)handle, (QCam_Param64)paramKey);
        }

        static public QCamM_Err QCamM_SetStreaming(IntPtr handle, UInt32 enable)
        {
            // enable is forwarded as a raw UInt32, without being reduced to 0 or 1.
            return (QCamM_Err)Module1.QCam_SetStreaming((void*)handle, enable);
        }

        static public QCamM_Err QCamM_Trigger(IntPtr handle)
        {
            return (QCamM_Err)Module1.QCam_Trigger((void*)handle);
        }

        static public QCamM_Err QCamM_Abort(IntPtr handle)
        {
            return (QCamM_Err)Module1.QCam_Abort((void*)handle);
        }

        // Delegates that native code holds: the driver keeps the three internal callbacks, and each
        // native block keeps a function pointer to the caller's callback.
        static readonly QCam_AsyncCallback frameCallback = Module1.InternalFrameCallback;
        static readonly QCam_AsyncCallback settingsCallback = Module1.InternalSettingsCallback;
        static readonly QCam_AsyncCallback unpluggedCallback = Module1.InternalUnpluggedCallback;
        static readonly HashSet<QCamM_AsyncCallback> callersCallbacks = new HashSet<QCamM_AsyncCallback>();

        /// <summary>
        /// Writes a queued-call record to a new native block, the user pointer that the driver
        /// hands back to Module1's callback.
        /// </summary>
        static void* ToNativeBlock(object record, QCamM_AsyncCallback callback)
        {
            lock (callersCallbacks)
            {
                callersCallbacks.Add(callback);
            }
            void* block = Module1.AllocateObject((ulong)Marshal.SizeOf(record));
            Marshal.StructureToPtr(record, (IntPtr)block, false);
            return block;
        }

        /// <summary>
        /// Hands the driver a native frame that points at pFrame's buffer. Module1.InternalFrameCallback
        /// frees it and calls callback with userPtr and userData when the frame completes; the
        /// pixels land in the caller's buffer.
        /// </summary>
        static public QCamM_Err QCamM_QueueFrame(IntPtr handle, QCamM_Frame pFrame,
            QCamM_AsyncCallback callback, IntPtr userPtr, UInt32 userData)
        {
            InternalQueueFrameStruct queued = new InternalQueueFrameStruct();
            queued.frame = (QCam_Frame*)Module1.AllocateObject((ulong)sizeof(QCam_Frame));
            queued.frame->pBuffer = (void*)pFrame.pBuffer;
            queued.frame->bufferSize = pFrame.bufferSize;
            queued.mFrame = pFrame;
            queued.callback = callback;
            queued.userData = userPtr;
            void* block = ToNativeBlock(queued, callback);

            QCamM_Err ret = (QCamM_Err)Module1.QCam_QueueFrame((void*)handle, queued.frame, frameCallback, block, userData);
            if (ret != QCamM_Err.qerrSuccess)
            {
                // Refused, so no callback will free the frame.
                Module1.delete(queued.frame);
                Module1.FreeBlock(block);
            }
            return ret;
        }

        /// <summary>
        /// The driver applies the settings and calls callback with userPtr, userData and the result.
        /// </summary>
        static public QCamM_Err QCamM_QueueSettings(IntPtr handle, QCamM_SettingsEx pSettings,
            QCamM_AsyncCallback callback, IntPtr userPtr, UInt32 userData)
        {
            InternalQueueSettingsStruct queued = new InternalQueueSettingsStruct();
            queued.callback = callback;
            queued.userData = userPtr;
            return (QCamM_Err)Module1.QCam_QueueSettings((void*)handle, (QCam_Settings*)pSettings.pNatSetEx,
                                                            settingsCallback, ToNativeBlock(queued, callback), userData);
        }

        /// <summary>
        /// The driver calls callback with userPtr, and the camera's id as userData, when a camera
        /// is unplugged.
        /// </summary>
        static public QCamM_Err QCamM_RegisterUnpluggedCallback(QCamM_AsyncCallback callback, IntPtr userPtr)
        {
            InternalQueueSettingsStruct registered = new InternalQueueSettingsStruct();
            registered.callback = callback;
            registered.userData = userPtr;
            return (QCamM_Err)Module1.QCam_RegisterUnpluggedCallback(unpluggedCallback, ToNativeBlock(registered, callback));
        }

        /// <summary>
        /// The region origin and size are passed with no check against the image dimensions. Only
        /// the settings struct is given, not a camera handle, and QCamM_WhiteBalance below works
        /// the same way.
        /// </summary>
        static public QCamM_Err QCamM_AutoExpose(QCamM_SettingsEx pSettings,
            UInt32 xOrig, UInt32 yOrig, UInt32 width, UInt32 height)
        {
            return (QCamM_Err)Module1.QCam_AutoExpose((QCam_Settings*)pSettings.pNatSetEx, xOrig, yOrig, width, height);
        }

        static public QCamM_Err QCamM_WhiteBalance(QCamM_SettingsEx pSettings,
            UInt32 xOrig, UInt32 yOrig, UInt32 width, UInt32 height)
        {
            return (QCamM_Err)Module1.QCam_WhiteBalance((QCam_Settings*)pSettings.pNatSetEx, xOrig, yOrig, width, height);
        }

        static public IntPtr QCamM_Malloc(UInt32 sizeInBytes)
        {
            // Returns unmanaged memory that the garbage collector does not track, so each buffer
            // must be released explicitly with QCamM_Free, which hands it to Module1.FreeBlock.
            return (IntPtr)Module1.malloc(sizeInBytes);
        }

        static public void QCamM_Free(IntPtr pBuffer)
        {
            Module1.FreeBlock((void*)pBuffer);
        }
    }
}
