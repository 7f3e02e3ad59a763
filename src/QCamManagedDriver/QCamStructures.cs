/*
 * Declares the managed types that the QCam wrappers exchange with the native camera driver: a
 * camera list entry, a fixed settings block, a disposable holder for a native extended-settings
 * pointer, and a frame descriptor. QCamM_SettingsEx is the only one that owns native memory.
 * QCam's settings calls read its pNatSetEx. Both its Dispose path and
 * QCam.QCamM_ReleaseCameraSettingsStruct release that pointer and then null it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace QCamManagedDriver
{
    #region Structures

    public class QCamM_CamListItem
    {
        public UInt32 cameraId;

        public UInt32 cameraType;

        public UInt32 uniqueId;

        /// UINT32->unsigned int
        public UInt32 isOpen;
    }
    public class QCamM_Settings
    {
        public UInt32 size;
        /// <summary>
        /// Static, so every QCamM_Settings instance shares this one array of 64 values (8 * 8),
        /// which is 256 bytes; it holds no per-instance state.
        /// </summary>
        static public UInt32[] _private_data = new UInt32[8 * 8];
    }

    [Serializable]
    public partial class QCamM_SettingsEx : System.Runtime.Serialization.ISerializable, System.IDisposable
    {
        /// <summary>
        /// Null until something assigns a native struct. Every QCam settings call passes this
        /// pointer through unchanged, so it must point at a live struct before those calls.
        /// </summary>
        unsafe internal QCam_SettingsEx* pNatSetEx;

        unsafe public QCamM_SettingsEx()
        {
            this.pNatSetEx = null;
        }


        unsafe void NativeClassCleanup()
        {
            if (pNatSetEx != null)
            {
                Module1.QCam_ReleaseCameraSettingsStruct(pNatSetEx);
                Module1.delete(pNatSetEx);
                pNatSetEx = null;
            }
        }

        unsafe void NativeClassFinalize()
        {
            if (pNatSetEx != null)
            {
                Module1.QCam_ReleaseCameraSettingsStruct(pNatSetEx);
                Module1.delete(pNatSetEx);
                pNatSetEx = null;
            }
        }


        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected unsafe virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The driver release is given the pointer, so it runs before delete frees the
                // memory. Nulling afterwards makes a second Dispose, or a QCam release, find null
                // and do nothing.
                if (pNatSetEx != null)
                {
                    Module1.QCam_ReleaseCameraSettingsStruct(pNatSetEx);
                    Module1.delete(pNatSetEx);
                    pNatSetEx = null;
                }
                return;
            }

            // When disposing is false, this path performs the same release, delete and null steps
            // as the disposing branch above.
            NativeClassFinalize();
        }



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }


    [StructLayout(LayoutKind.Sequential)]
    public class QCamM_Frame
    {
        public IntPtr pBuffer;
			
        public UInt32 bufferSize;
        public UInt32 format;	    
        public UInt32 width;
        public UInt32 height;	
        public UInt32 size;

        public UInt16 bits;
        public UInt16 frameNumber;

        public UInt32 bayerPattern;

        public UInt32 errorCode;	
        public UInt32 timeStamp;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public UInt32[] _reserved;


        public QCamM_Frame()
        {
            _reserved = new UInt32[8];
        }
    }

    #endregion
}
