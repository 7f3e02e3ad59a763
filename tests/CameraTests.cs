/*
 * Under xUnit, each test gets a new instance of a class deriving from WithOpenCamera. Every test
 * therefore starts with the driver loaded and camera 1 open, and xUnit's call to Dispose closes
 * the camera and releases the driver afterwards. CameraTests checks the camera list, the names
 * given to camera type numbers, closing and reopening, and the GetInfo keys.
 */
using System;
using QCamManagedDriver;
using Xunit;

namespace QCamManagedDriver.Tests
{
    /// <summary>
    /// Loads the driver and opens the stand-in's camera before each test, and closes and
    /// releases them after it.
    /// </summary>
    public abstract class WithOpenCamera : IDisposable
    {
        /// <summary>
        /// This is the only id the driver opens here; the next id gives qerrInvalidCameraId.
        /// </summary>
        protected const UInt32 CameraId = 1;
        /// <summary>
        /// QCamM_OpenCamera fills this through ref. A test that reopens the camera writes the new
        /// handle back here, so Dispose closes that one.
        /// </summary>
        protected IntPtr handle;

        protected WithOpenCamera()
        {
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_LoadDriver());
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_OpenCamera(CameraId, ref handle));
        }

        /// <summary>A settings object created and initialized for the open camera.</summary>
        protected QCamM_SettingsEx NewSettings()
        {
            QCamM_SettingsEx settings = new QCamM_SettingsEx();
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_CreateCameraSettingsStruct(settings));
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_InitializeCameraSettings(handle, settings));
            return settings;
        }

        /// <summary>
        /// The results are ignored, so teardown never fails a test.
        /// </summary>
        public void Dispose()
        {
            QCam.QCamM_CloseCamera(handle);
            QCam.QCamM_ReleaseDriver();
        }
    }

    public class CameraTests : WithOpenCamera
    {
        /// <summary>
        /// The list has room for four entries. Exactly one is reported, and the second slot stays
        /// null, so entries are filled only up to the count.
        /// </summary>
        static QCamM_CamListItem ListOnlyCamera()
        {
            QCamM_CamListItem[] list = new QCamM_CamListItem[4];
            UInt32 number = 0;
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_ListCameras(list, ref number));
            Assert.Equal(1u, number);
            Assert.Null(list[1]);
            return list[0];
        }

        [Fact]
        public void ListCamerasGivesTheCameraAndTheCount()
        {
            UInt32 uniqueId = 0;
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_GetInfo(handle, QCamM_Info.qinfUniqueId, ref uniqueId));

            QCamM_CamListItem item = ListOnlyCamera();

            Assert.Equal(CameraId, item.cameraId);
            Assert.Equal((UInt32)QCamM_qcCameraType.qcCameraGo3, item.cameraType);
            Assert.Equal(uniqueId, item.uniqueId);
            Assert.Equal(1u, item.isOpen);
        }

        /// <summary>
        /// Enum.ToString returns one of the names when several members share a number. These checks
        /// pin each number to the expected name.
        /// </summary>
        [Fact]
        public void ReportedCameraTypesNameOneModelEach()
        {
            Assert.Equal("qcCameraRoleraEMC2", ((QCamM_qcCameraType)25).ToString());
            Assert.Equal("qcCameraRoleraOne", ((QCamM_qcCameraType)26).ToString());
            Assert.Equal("qcCameraGoBolt", ((QCamM_qcCameraType)35).ToString());
        }

        [Fact]
        public void OpenGivesAHandleUntilClosed()
        {
            UInt32 width = 0;
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_GetInfo(handle, QCamM_Info.qinfImageWidth, ref width));

            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_CloseCamera(handle));

            // After closing, the list still shows the camera but with isOpen 0, and the old handle
            // is refused.
            Assert.Equal(0u, ListOnlyCamera().isOpen);
            Assert.Equal(QCamM_Err.qerrInvalidHandle, QCam.QCamM_GetInfo(handle, QCamM_Info.qinfImageWidth, ref width));
            IntPtr other = IntPtr.Zero;
            Assert.Equal(QCamM_Err.qerrInvalidCameraId, QCam.QCamM_OpenCamera(CameraId + 1, ref other));
            // Reopening into the same field leaves an open camera for Dispose to close.
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_OpenCamera(CameraId, ref handle));
            Assert.Equal(1u, ListOnlyCamera().isOpen);
        }

        [Theory]
        [InlineData(QCamM_Info.qinfCameraType, (UInt32)QCamM_qcCameraType.qcCameraGo3)]
        [InlineData(QCamM_Info.qinfSerialNumber, 20261218u)]
        [InlineData(QCamM_Info.qinfImageWidth, 64u)]
        [InlineData(QCamM_Info.qinfImageHeight, 48u)]
        [InlineData(QCamM_Info.qinfCcdType, (UInt32)QCamM_qcCcdType.qcCcdColorBayer)]
        public void GetInfoAnswersFromTheCamera(QCamM_Info key, UInt32 expected)
        {
            UInt32 value = 0;
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_GetInfo(handle, key, ref value));
            Assert.Equal(expected, value);
        }

        [Fact]
        public void GetInfoRefusesAnUnknownKey()
        {
            UInt32 value = 0;
            // qinfCooled gets qerrNotSupported from this camera instead of a value.
            Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_GetInfo(handle, QCamM_Info.qinfCooled, ref value));
        }
    }
}
