/*
 * Exposes the driver's image-format predicates and its image-size calculation as static methods
 * that pass their arguments through unchanged and return the native answer. The class also has an
 * empty constructor, two empty private methods and a Dispose that frees nothing. Creating or
 * disposing an instance therefore has no effect on the static calls.
 */
using System;
using System.Runtime.InteropServices;

namespace QCamManagedDriver
{
    public class ImageFunctions : IDisposable
    {
        public ImageFunctions()
        {

        }

        private void QCamM_Image_CallBack()
        {

        }

        private void QCamM_SetCommandCallback()
        {

        }



        /// <summary>
        /// U1 marshalling makes the bool cross interop as a single byte; the format code goes to
        /// the native predicate exactly as given.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public static bool QCamM_is16bit(UInt32 format)
        {
            return Module1.QCam_is16bit(format);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public static bool QCamM_is3Color(UInt32 format)
        {
            return Module1.QCam_is3Color(format);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public static bool QCamM_isBayer(UInt32 format)
        {
            return Module1.QCam_isBayer(format);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public static bool QCamM_isColor(UInt32 format)
        {
            return Module1.QCam_isColor(format);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public static bool QCamM_isMonochrome(UInt32 format)
        {
            return Module1.QCam_isMonochrome(format);
        }

        /// <summary>
        /// No arithmetic happens here: format, width and height go to QCam_CalcImageSize as given,
        /// and its UInt32 result is returned unchanged.
        /// </summary>
        unsafe public static UInt32 QCamM_CalcImageSize(UInt32 format, UInt32 width, UInt32 height)
        {
            return Module1.QCam_CalcImageSize(format, width, height);   
        }





        #region IDisposable Members

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
