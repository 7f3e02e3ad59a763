/*
 * Numbers the camera models, the information keys and the 32-bit settings keys used by the managed
 * driver. QCam's wrappers cast QCamM_Param straight to QCam_Param, which keeps only the integer,
 * so each member's value, not its name, is what the driver receives. Reordering implicitly
 * numbered members or changing explicit values changes which key is sent.
 */
namespace QCamManagedDriver
{
    #region Definitions

    public enum QCamM_qcCameraType
    {
        qcCameraUnknown = 0,
        qcCameraMi2,
        qcCameraPmi,
        qcCameraRet1350,
        qcCameraQICam,
        qcCameraRet1300B,
        qcCameraRet1350B,
        qcCameraQICamB,
        qcCameraMicroPub,
        qcCameraRetIT,
        qcCameraQICamIR,

        qcCameraRochester,
        qcCameraRet4000R,
        qcCameraRet2000R,
        qcCameraRoleraXR,
        qcCameraRetigaSRV,
        qcCameraOem3,
        qcCameraRoleraMGi,
        qcCameraRet4000RV,
        qcCameraRet2000RV,
        qcCameraOem4,
        qcCameraGo1,
        qcCameraGo3,
        qcCameraGo5,
        qcCameraGo21,
        qcCameraRoleraEMC2,
        /// <summary>
        /// Implicit members count up from 0, so qcCameraGo21 is 24 and qcCameraRoleraEMC2 is 25.
        /// The explicit 26 here follows it, and numbering then continues with
        /// qcCameraRetigaEXL = 27 through qcCameraGoBolt = 35.
        /// </summary>
        qcCameraRoleraOne = 26,

        qcCameraRetigaEXL,
        qcCameraRoleraXRL,
        qcCameraRetigaSRVL,
        qcCameraRetiga4000DC,
        qcCameraRetiga2000DC,
        qcCameraEXiBlue,
        qcCameraEXiAqua,
        qcCameraRetigaIndigo,
        qcCameraGoBolt,

        /// <summary>
        /// Restarts the numbering at 1000, so qcCameraOem1 is 1001 and qcCameraOem2 is 1002.
        /// </summary>
        qcCameraX = 1000,
        qcCameraOem1,
        qcCameraOem2
    }

    public enum QCamM_Info
    {
        _qinf_force32 = -1,
        qinfCameraType = 0,
        qinfSerialNumber = 1,
        qinfHardwareVersion = 2,
        qinfFirmwareVersion = 3,
        qinfCcd = 4,
        qinfBitDepth = 5,
        qinfCooled = 6,
        qinfReserved1 = 7,
        qinfImageWidth = 8,
        qinfImageHeight = 9,
        qinfImageSize = 10,
        qinfCcdType = 11,
        qinfCcdWidth = 12,
        qinfCcdHeight = 13,
        qinfFirmwareBuild = 14,
        qinfUniqueId = 15,
        qinfIsModelB = 16,
        qinfIntensifierModel = 17,
        qinfExposureRes = 18,
        qinfTriggerDelayRes = 19,
        qinfStreamVersion = 20,

        qinfNormGainSigFigs = 21,
        qinfNormGaindBRes = 22,
        qinfNormITGainSigFigs = 23,
        qinfNormITGaindBRes = 24,
        qinfRegulatedCooling = 25,
        qinfRegulatedCoolingLock = 26,
        /// <summary>
        /// Values 27 and 28 are not assigned, so this key follows qinfRegulatedCoolingLock = 26
        /// with a gap.
        /// </summary>
        qinfFanControl = 29,
        qinfHighSensitivityMode = 30,
        qinfBlackoutMode = 31,
        qinfPostProcessImageSize = 32,
        qinfAsymmetricalBinning = 33,
        qinfEMGain = 34,
        qinfOpenDelay = 35,	// (uS)
        qinfCloseDelay = 36,	// (uS)
        qinfColorWheelSupported = 37,

        qinfReserved2 = 38,
        qinfReserved3 = 39,
        qinfReserved4 = 40,
        qinfReserved5 = 41,
        qinfEasyEmModeSupported = 42,
        qinfLockedGainModeSupported = 43,

        /// <summary>
        /// One past the highest key, qinfLockedGainModeSupported = 43. A loop from 0 while below
        /// qinf_last also visits the unassigned values 27 and 28.
        /// </summary>
        qinf_last = 44
    }


    public enum QCamM_Param
    {
        _qprm_force32 = -1,
        qprmGain = 0,
        qprmOffset = 1,
        qprmExposure = 2,
        qprmBinning = 3,
        qprmHorizontalBinning = 4,
        qprmVerticalBinning = 5,
        qprmReadoutSpeed = 6,
        qprmTriggerType = 7,
        qprmColorWheel = 8,
        qprmCoolerActive = 9,
        qprmExposureRed = 10,
        qprmExposureBlue = 11,
        qprmImageFormat = 12,
        qprmRoiX = 13,
        qprmRoiY = 14,
        qprmRoiWidth = 15,
        qprmRoiHeight = 16,
        qprmReserved1 = 17,
        qprmShutterState = 18,
        qprmReserved2 = 19,
        qprmSyncb = 20,
        qprmReserved3 = 21,
        qprmIntensifierGain = 22,
        qprmTriggerDelay = 23,
		qprmCameraMode = 24,
		qprmNormalizedGain = 25,
        qprmNormIntensGaindB = 26,
        qprmDoPostProcessing = 27,
        qprmPostProcessGainRed = 28,
        qprmPostProcessGainGreen = 29,
        qprmPostProcessGainBlue = 30,
        qprmPostProcessBayerAlgorithm = 31,
        qprmPostProcessImageFormat = 32,
        qprmFan = 33,
        qprmBlackoutMode = 34,
        qprmHighSensitivityMode = 35,
        qprmReadoutPort = 36,
        qprmEMGain = 37,
        qprmOpenDelay = 38,	// (uS)
        qprmCloseDelay = 39,	// (uS)
        qprmCCDClearingMode = 40,
        qprmOverSample = 41,

        /// <summary>
        /// The reserved keys are listed out of numeric order: 42 to 45 follow qprmOverSample = 41,
        /// and 46 comes next. Listing order has no effect because each value is explicit.
        /// </summary>
        qprmReserved4 = 45,
        qprmReserved5 = 42,
        qprmReserved6 = 43,
        qprmReserved7 = 44,
        qprmReserved8 = 46,
        qprmEasyEmMode = 47,
        qprmLockedGainMode = 48,

        qprmEasyEmGainValue10 = 49,
        qprmEasyEmGainValue20 = 50,
        qprmEasyEmGainValue40 = 51,
        qprmFrameBufferLength = 52,

        /// <summary>
        /// One past qprmFrameBufferLength = 52, the highest key.
        /// </summary>
        qprm_last = 53
    }


    #endregion

}
