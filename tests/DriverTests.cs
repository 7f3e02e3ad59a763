/*
 * Covers what needs no open camera: loading and releasing the driver, the driver's memory
 * allocator and the image format helpers. The assembly attribute applies to every test class in
 * the assembly.
 */
using System;
using System.Runtime.InteropServices;
using QCamManagedDriver;
using Xunit;

// The stand-in driver keeps one global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QCamManagedDriver.Tests
{
    public class DriverTests
    {
        [Fact]
        public void DriverCallsFailOnceTheDriverIsReleased()
        {
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_LoadDriver());
            // A zero handle gives qerrInvalidHandle while the driver is loaded, but
            // qerrDriverNotLoaded after release, so the loaded check comes first.
            Assert.Equal(QCamM_Err.qerrInvalidHandle, QCam.QCamM_CloseCamera(IntPtr.Zero));

            QCam.QCamM_ReleaseDriver();

            Assert.Equal(QCamM_Err.qerrDriverNotLoaded, QCam.QCamM_CloseCamera(IntPtr.Zero));
        }

        [Fact]
        public void NativeBufferKeepsWhatIsWrittenUntilFreed()
        {
            byte[] written = { 1, 2, 3, 250, 251, 252, 0, 7 };
            byte[] read = new byte[written.Length];

            // QCamM_Malloc is called here without LoadDriver.
            IntPtr buffer = QCam.QCamM_Malloc((uint)written.Length);
            Assert.NotEqual(IntPtr.Zero, buffer);
            Marshal.Copy(written, 0, buffer, written.Length);
            Marshal.Copy(buffer, read, 0, read.Length);
            QCam.QCamM_Free(buffer);

            Assert.Equal(written, read);
        }

        /// <summary>
        /// The last column is the size of a 4 x 3 image: 12 pixels at 1, 2, 3 or 6 bytes each.
        /// Bayer formats count as color but not monochrome. The unknown format 99 answers false
        /// everywhere and gives size 0.
        /// </summary>
        [Theory]
        [InlineData(1u, false, false, false, false, true, 12u)]   // mono 8
        [InlineData(2u, true, false, false, false, true, 24u)]    // mono 16
        [InlineData(3u, false, false, true, true, false, 12u)]    // Bayer 8
        [InlineData(4u, true, false, true, true, false, 24u)]     // Bayer 16
        [InlineData(5u, false, true, false, true, false, 36u)]    // RGB 8
        [InlineData(6u, true, true, false, true, false, 72u)]     // RGB 16
        [InlineData(99u, false, false, false, false, false, 0u)]  // unknown
        public void ImageFormatsAnswerFromTheFormatTable(uint format, bool is16bit, bool is3Color,
            bool isBayer, bool isColor, bool isMonochrome, uint sizeOf4x3)
        {
            Assert.Equal(is16bit, ImageFunctions.QCamM_is16bit(format));
            Assert.Equal(is3Color, ImageFunctions.QCamM_is3Color(format));
            Assert.Equal(isBayer, ImageFunctions.QCamM_isBayer(format));
            Assert.Equal(isColor, ImageFunctions.QCamM_isColor(format));
            Assert.Equal(isMonochrome, ImageFunctions.QCamM_isMonochrome(format));
            Assert.Equal(sizeOf4x3, ImageFunctions.QCamM_CalcImageSize(format, 4, 3));
        }
    }
}
