/*
 * Declares an internal QCamUtils class holding an empty parameterless constructor and the copy of
 * a native frame's fields into a managed frame.
 */
namespace QCamManagedDriver
{
    internal class QCamUtils
    {
        public QCamUtils()
        {

        }

        /// <summary>
        /// Copies every field, the buffer pointer but not the pixels it points at.
        /// </summary>
        unsafe public static void shallowCpyNatFrameToMngFrame(QCamM_Frame mFrame, QCam_Frame* frame)
        {
            mFrame.pBuffer = (System.IntPtr)frame->pBuffer;
            mFrame.bufferSize = frame->bufferSize;
            mFrame.format = frame->format;
            mFrame.width = frame->width;
            mFrame.height = frame->height;
            mFrame.size = frame->size;
            mFrame.bits = frame->bits;
            mFrame.frameNumber = frame->frameNumber;
            mFrame.bayerPattern = frame->bayerPattern;
            mFrame.errorCode = frame->errorCode;
            mFrame.timeStamp = frame->timeStamp;
            for (int i = 0; i < 8; i++)
            {
                mFrame._reserved[i] = frame->_reserved[i];
            }
        }
    }



}
