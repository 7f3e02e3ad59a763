/*
 * Checks asynchronous work against the camera that WithOpenCamera opens: software-triggered frames
 * and Abort, frames written into the caller's buffer, queued settings, and the unplug notice.
 * Every callback is Record, which appends its four arguments to calls in the order they arrive.
 * Each test then compares the whole list with the expected tuples, so order and every argument
 * count. Apply reads the camera's current settings into a fresh object, changes one key and sends
 * them back, so keys set by earlier Apply calls stay in place.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QCamManagedDriver;
using Xunit;

namespace QCamManagedDriver.Tests
{
    public class AcquisitionTests : WithOpenCamera
    {
        /// <summary>The stand-in's own entry that pulls the simulated camera's cable.</summary>
        [DllImport("QCamDriver")]
        static extern void QCamSim_PullCable();

        /// <summary>What a callback was called with: userPtr, userData, error and flags.</summary>
        readonly List<Tuple<IntPtr, UInt32, QCamM_Err, UInt32>> calls = new List<Tuple<IntPtr, UInt32, QCamM_Err, UInt32>>();

        void Record(IntPtr userPtr, UInt32 userData, QCamM_Err errcode, UInt32 flags)
        {
            calls.Add(Tuple.Create(userPtr, userData, errcode, flags));
        }

        /// <summary>
        /// Only the send is asserted. The results of the read and the set are not checked.
        /// </summary>
        void Apply(QCamM_Param key, UInt32 value)
        {
            using (QCamM_SettingsEx settings = NewSettings())
            {
                QCam.QCamM_ReadSettingsFromCam(handle, settings);
                QCam.QCamM_SetParam(settings, key, value);
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SendSettingsToCam(handle, settings));
            }
        }

        /// <summary>
        /// Callers free pBuffer with QCamM_Free once streaming has stopped or the queued frames
        /// have come back.
        /// </summary>
        static QCamM_Frame NewFrame(UInt32 size)
        {
            QCamM_Frame frame = new QCamM_Frame();
            frame.pBuffer = QCam.QCamM_Malloc(size);
            frame.bufferSize = size;
            return frame;
        }

        [Fact]
        public void TriggerCompletesAWaitingFrameAndAbortCancelsTheRest()
        {
            // 64 * 48 bytes holds a full 64 x 48 image in format 1, which the format table treats
            // as 8-bit mono.
            QCamM_Frame frame = NewFrame(64 * 48);
            Apply(QCamM_Param.qprmImageFormat, 1);
            // This queue is refused because streaming is off, and it records no callback.
            Assert.Equal(QCamM_Err.qerrNotStreaming, QCam.QCamM_QueueFrame(handle, frame, Record, IntPtr.Zero, 0));

            // With a software trigger, the three frames queued below wait, so no callback has run
            // by the empty check.
            Apply(QCamM_Param.qprmTriggerType, (UInt32)QCamM_qcTriggerType.qcTriggerSoftware);
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SetStreaming(handle, 1));
            QCam.QCamM_QueueFrame(handle, frame, Record, IntPtr.Zero, 1);
            QCam.QCamM_QueueFrame(handle, frame, Record, IntPtr.Zero, 2);
            QCam.QCamM_QueueFrame(handle, frame, Record, IntPtr.Zero, 3);
            Assert.Empty(calls);

            // One trigger completes only the first frame (userData 1) with success. Abort then
            // ends frames 2 and 3 with qerrCancelled. All three callbacks carry flags 1.
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_Trigger(handle));
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_Abort(handle));
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SetStreaming(handle, 0));
            QCam.QCamM_Free(frame.pBuffer);

            Assert.Equal(new[] { Tuple.Create(IntPtr.Zero, 1u, QCamM_Err.qerrSuccess, 1u),
                Tuple.Create(IntPtr.Zero, 2u, QCamM_Err.qerrCancelled, 1u), Tuple.Create(IntPtr.Zero, 3u, QCamM_Err.qerrCancelled, 1u) },
                calls);
        }

        [Fact]
        public void QueuedFramesComeBackWithTheImageInTheCallersBuffer()
        {
            // A 32 x 24 region binned by 2, 16 bits: a 16 x 12 image.
            Apply(QCamM_Param.qprmRoiWidth, 32);
            Apply(QCamM_Param.qprmRoiHeight, 24);
            Apply(QCamM_Param.qprmBinning, 2);
            Apply(QCamM_Param.qprmImageFormat, 2);
            UInt32 size = ImageFunctions.QCamM_CalcImageSize(2, 16, 12);
            // The 16 bytes past the image are filled with 0xEE and checked at the end. This shows
            // that the driver writes no further than the image size.
            QCamM_Frame frame = NewFrame(size + 16);
            byte[] pixels = new byte[size + 16];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = 0xEE;
            Marshal.Copy(pixels, 0, frame.pBuffer, pixels.Length);
            QCam.QCamM_SetStreaming(handle, 1);

            // Neither frame needs a trigger call. The userPtr values 77 and 78 and the userData
            // values 5 and 6 tell the two callbacks apart in calls.
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_QueueFrame(handle, frame, Record, (IntPtr)77, 5));
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_QueueFrame(handle, frame, Record, (IntPtr)78, 6));
            // The buffer is now one byte short of the image. The queue call is refused at once,
            // and no callback follows, since calls ends up with only two entries.
            frame.bufferSize = size - 1;
            Assert.Equal(QCamM_Err.qerrBufferTooSmall, QCam.QCamM_QueueFrame(handle, frame, Record, (IntPtr)79, 7));

            Marshal.Copy(frame.pBuffer, pixels, 0, pixels.Length);
            QCam.QCamM_Free(frame.pBuffer);
            Assert.Equal(new[] { Tuple.Create((IntPtr)77, 5u, QCamM_Err.qerrSuccess, 1u), Tuple.Create((IntPtr)78, 6u, QCamM_Err.qerrSuccess, 1u) },
                calls);
            for (int i = 0; i < size; i += 2)
                Assert.InRange(BitConverter.ToUInt16(pixels, i), (ushort)256, (ushort)65535);
            for (int i = (int)size; i < pixels.Length; i++)
                Assert.Equal(0xEE, pixels[i]);
        }

        [Fact]
        public void QueuedSettingsAreAppliedAndCalledBackWithTheResult()
        {
            using (QCamM_SettingsEx settings = NewSettings())
            using (QCamM_SettingsEx fromCam = NewSettings())
            {
                QCam.QCamM_SetParam(settings, QCamM_Param.qprmExposure, 30000);
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_QueueSettings(handle, settings, Record, (IntPtr)5, 6));
                // The same settings object is queued again with exposure 5, which the camera
                // refuses, so this callback gets qerrInvalidValue.
                QCam.QCamM_SetParam(settings, QCamM_Param.qprmExposure, 5);
                QCam.QCamM_QueueSettings(handle, settings, Record, (IntPtr)5, 7);

                UInt32 exposure = 0;
                QCam.QCamM_ReadSettingsFromCam(handle, fromCam);
                QCam.QCamM_GetParam(fromCam, QCamM_Param.qprmExposure, ref exposure);
                // The camera still holds 30000. Changing the object after the first queue did not
                // alter what was applied, and the refused second queue changed nothing.
                Assert.Equal(30000u, exposure);
                Assert.Equal(new[] { Tuple.Create((IntPtr)5, 6u, QCamM_Err.qerrSuccess, 1u), Tuple.Create((IntPtr)5, 7u, QCamM_Err.qerrInvalidValue, 1u) },
                    calls);
            }
        }

        [Fact]
        public void PullingTheCableCallsTheUnpluggedCallback()
        {
            // Registration takes no handle. The callback gets the camera id as userData,
            // qerrUnplugged as the error and flags 0.
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_RegisterUnpluggedCallback(Record, (IntPtr)99));

            // This is imported straight from the driver library, outside the QCam wrappers.
            QCamSim_PullCable();

            Assert.Equal(new[] { Tuple.Create((IntPtr)99, CameraId, QCamM_Err.qerrUnplugged, 0u) }, calls);
        }
    }
}
