/*
 * Follows settings objects through their whole life against the open camera. The tests cover
 * release and dispose, defaults and values the camera applied, and getters and setters for the
 * unsigned, signed and 64-bit keys. They also cover preflight, send and translate, the range and
 * sparse table queries, auto exposure and white balance over a region, and a serialization round
 * trip. NewSettings hands out objects that are already created and initialized, and each using
 * block disposes them, which releases their native struct.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using QCamManagedDriver;
using Xunit;

namespace QCamManagedDriver.Tests
{
    public class SettingsTests : WithOpenCamera
    {
        /// <summary>
        /// The test fails unless the read succeeds, so callers get the bare value.
        /// </summary>
        static UInt32 Get(QCamM_SettingsEx settings, QCamM_Param key)
        {
            UInt32 value = 0;
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_GetParam(settings, key, ref value));
            return value;
        }

        [Fact]
        public void ReleaseAndDisposeLeaveTheObjectSafeToDisposeAgain()
        {
            QCamM_SettingsEx released = NewSettings();
            QCamM_SettingsEx disposed = NewSettings();

            // QCamM_ReleaseCameraSettingsStruct and Dispose both null the native pointer. The
            // Dispose after the release, and the second Dispose, find null and do nothing.
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_ReleaseCameraSettingsStruct(released));
            released.Dispose();
            disposed.Dispose();
            disposed.Dispose();

            UInt32 value = 0;
            // Once the native struct is gone, QCamM_GetParam reports qerrBadSettings.
            Assert.Equal(QCamM_Err.qerrBadSettings, QCam.QCamM_GetParam(released, QCamM_Param.qprmExposure, ref value));
            Assert.Equal(QCamM_Err.qerrBadSettings, QCam.QCamM_GetParam(disposed, QCamM_Param.qprmExposure, ref value));
        }

        [Fact]
        public void ReadsDefaultsAndWhatTheCameraApplied()
        {
            using (QCamM_SettingsEx settings = NewSettings())
            {
                // Exposure 1 is set first, so the check below shows that ReadDefaultSettings
                // overwrote it with the default 10000.
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SetParam(settings, QCamM_Param.qprmExposure, 1));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_ReadDefaultSettings(handle, settings));

                // Both start at 7, so the zero checks prove that the getters wrote them.
                Int32 offset = 7;
                UInt64 delay = 7;
                Assert.Equal(10000u, Get(settings, QCamM_Param.qprmExposure));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_GetParamS32(settings, QCamM_ParamS32.qprmS32AbsoluteOffset, ref offset));
                Assert.Equal(0, offset);
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_GetParam64(settings, QCamM_Param64.qprm64TriggerDelay, ref delay));
                Assert.Equal(0ul, delay);

                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SetParam(settings, QCamM_Param.qprmExposure, 20000));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SendSettingsToCam(handle, settings));
                // A second object read from the camera shows that the send reached the camera and
                // not just this object.
                using (QCamM_SettingsEx fromCam = NewSettings())
                {
                    Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_ReadSettingsFromCam(handle, fromCam));
                    Assert.Equal(20000u, Get(fromCam, QCamM_Param.qprmExposure));
                }
            }
        }

        [Fact]
        public void SettersStoreWhatGettersReturnForSupportedKeysOnly()
        {
            using (QCamM_SettingsEx settings = NewSettings())
            {
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SetParam(settings, QCamM_Param.qprmBinning, 2));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SetParamS32(settings, QCamM_ParamS32.qprmS32AbsoluteOffset, -42));
                // 5000000000 is above UInt32.MaxValue (4294967295), so it needs the 64-bit setter,
                // just as -42 needs the signed one.
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_SetParam64(settings, QCamM_Param64.qprm64TriggerDelay, 5000000000));
                // qprmGain is refused, while the three keys above are stored and read back.
                Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_SetParam(settings, QCamM_Param.qprmGain, 1));

                Int32 offset = 0;
                UInt64 delay = 0;
                Assert.Equal(2u, Get(settings, QCamM_Param.qprmBinning));
                QCam.QCamM_GetParamS32(settings, QCamM_ParamS32.qprmS32AbsoluteOffset, ref offset);
                Assert.Equal(-42, offset);
                QCam.QCamM_GetParam64(settings, QCamM_Param64.qprm64TriggerDelay, ref delay);
                Assert.Equal(5000000000ul, delay);
            }
        }

        [Fact]
        public void PreflightRefusesSendAppliesTranslateBringsIntoRange()
        {
            using (QCamM_SettingsEx settings = NewSettings())
            using (QCamM_SettingsEx fromCam = NewSettings())
            {
                QCam.QCamM_SetParam(settings, QCamM_Param.qprmExposure, 5);
                QCam.QCamM_SetParam(settings, QCamM_Param.qprmBinning, 3);

                // Exposure 5 and binning 3 are out of range. Preflight only checks them, and the
                // send is refused too, so the camera keeps its default exposure of 10000.
                Assert.Equal(QCamM_Err.qerrInvalidValue, QCam.QCamM_PreflightSettings(handle, settings));
                Assert.Equal(QCamM_Err.qerrInvalidValue, QCam.QCamM_SendSettingsToCam(handle, settings));
                QCam.QCamM_ReadSettingsFromCam(handle, fromCam);
                Assert.Equal(10000u, Get(fromCam, QCamM_Param.qprmExposure));

                // Translate brings each key into range in the object itself: exposure 5 becomes 10
                // and binning 3 becomes 2. After that, preflight passes.
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_TranslateSettings(handle, settings));
                Assert.Equal(10u, Get(settings, QCamM_Param.qprmExposure));
                Assert.Equal(2u, Get(settings, QCamM_Param.qprmBinning));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_PreflightSettings(handle, settings));
            }
        }

        [Fact]
        public void ParameterQueriesAnswerPerKey()
        {
            using (QCamM_SettingsEx settings = NewSettings())
            {
                // Binning has a sparse table and exposure a range; gain has neither. The signed
                // offset and the trigger delay each have a range only.
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_IsSparseTable(settings, QCamM_Param.qprmBinning));
                Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_IsSparseTable(settings, QCamM_Param.qprmExposure));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_IsRangeTable(settings, QCamM_Param.qprmExposure));
                Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_IsRangeTable(settings, QCamM_Param.qprmBinning));
                Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_IsRangeTable(settings, QCamM_Param.qprmGain));
                Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_IsSparseTableS32(settings, QCamM_ParamS32.qprmS32AbsoluteOffset));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_IsRangeTableS32(settings, QCamM_ParamS32.qprmS32AbsoluteOffset));
                Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_IsSparseTable64(settings, QCamM_Param64.qprm64TriggerDelay));
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_IsRangeTable64(settings, QCamM_Param64.qprm64TriggerDelay));
            }
            // These ask the camera by handle, not a settings object. qprmRoiWidth is supported,
            // qprmGain is not, and both wider keys are.
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_IsParamSupported(handle, QCamM_Param.qprmRoiWidth));
            Assert.Equal(QCamM_Err.qerrNotSupported, QCam.QCamM_IsParamSupported(handle, QCamM_Param.qprmGain));
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_IsParamS32Supported(handle, QCamM_ParamS32.qprmS32AbsoluteOffset));
            Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_IsParam64Supported(handle, QCamM_Param64.qprm64TriggerDelay));
        }

        [Fact]
        public void AutoExposeAndWhiteBalanceWorkFromTheRegion()
        {
            using (QCamM_SettingsEx settings = NewSettings())
            {
                // Red grows to the right of the scene, so a region on the right is brighter, and
                // needs a shorter exposure and less red gain.
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_AutoExpose(settings, 0, 0, 8, 48));
                // Regions are given as x, y, width, height. The left strip is columns 0 to 7 and
                // the right strip is columns 56 to 63 of the 64-wide image, both at full height.
                UInt32 leftExposure = Get(settings, QCamM_Param.qprmExposure);
                QCam.QCamM_AutoExpose(settings, 56, 0, 8, 48);
                Assert.InRange(Get(settings, QCamM_Param.qprmExposure), 10u, leftExposure - 1);
                Assert.Equal(QCamM_Err.qerrSuccess, QCam.QCamM_WhiteBalance(settings, 0, 0, 8, 48));
                UInt32 leftRed = Get(settings, QCamM_Param.qprmPostProcessGainRed);
                QCam.QCamM_WhiteBalance(settings, 56, 0, 8, 48);
                Assert.InRange(Get(settings, QCamM_Param.qprmPostProcessGainRed), 100u, leftRed - 1);
                Assert.NotEqual(1000u, Get(settings, QCamM_Param.qprmPostProcessGainBlue));

                // With binning 2, regions are checked against the binned image. In the first call,
                // 30 + 4 = 34 columns is more than 32. In the second, row 24 lies past rows 0 to
                // 23. Both calls give qerrInvalidValue.
                QCam.QCamM_SetParam(settings, QCamM_Param.qprmBinning, 2);
                // The binned image is 32 x 24.
                Assert.Equal(QCamM_Err.qerrInvalidValue, QCam.QCamM_AutoExpose(settings, 30, 0, 4, 4));
                Assert.Equal(QCamM_Err.qerrInvalidValue, QCam.QCamM_WhiteBalance(settings, 0, 24, 1, 1));
            }
        }

        [Fact]
        public void SerializedSettingsComeBackWithTheirValues()
        {
            // BinaryFormatter calls GetObjectData, which copies the native struct into a UInt32
            // array. The deserializing constructor copies that array into a newly allocated
            // struct.
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            using (QCamM_SettingsEx settings = NewSettings())
            {
                QCam.QCamM_SetParam(settings, QCamM_Param.qprmRoiWidth, 32);
                QCam.QCamM_SetParam64(settings, QCamM_Param64.qprm64TriggerDelay, 6000000000);
                formatter.Serialize(stream, settings);
            }

            // The original was disposed before deserializing, so the copy's values come from the
            // stream alone, in a native struct of its own.
            stream.Position = 0;
            using (QCamM_SettingsEx copy = (QCamM_SettingsEx)formatter.Deserialize(stream))
            {
                UInt64 delay = 0;
                Assert.Equal(32u, Get(copy, QCamM_Param.qprmRoiWidth));
                QCam.QCamM_GetParam64(copy, QCamM_Param64.qprm64TriggerDelay, ref delay);
                Assert.Equal(6000000000ul, delay);
            }
        }
    }
}
