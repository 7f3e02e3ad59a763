/*
 * Defines enumerations of named integer codes. Each one ends with a _last member that sits one
 * past its highest value, so any non-negative code below that bound is in range.
 */
namespace QCamManagedDriver
{
    public enum QCamM_qcWheelColor
    {
        qcWheelRed = 0,
        qcWheelGreen = 1,
        qcWheelBlack = 2,
        qcWheelBlue = 3,
        qcWheel_last = 4
    }

    public enum QCamM_qcTriggerType
    {
        qcTriggerNone = 0,
        /// <summary>
        /// qcTriggerFreerun shares 0 with qcTriggerNone, so the two compare equal, and turning 0
        /// back into a name cannot tell them apart.
        /// </summary>
        qcTriggerFreerun = 0,
        qcTriggerEdgeHi = 1,
        qcTriggerEdgeLow = 2,
        qcTriggerPulseHi = 3,
        qcTriggerPulseLow = 4,
        qcTriggerSoftware = 5,
        qcTriggerStrobeHi = 6,
        qcTriggerStrobeLow = 7,
        qcTrigger_last = 8
    }

    public enum QCamM_qcShutterControl
    {
        qcShutterAuto = 0,
        qcShutterClose = 1,
        qcShutterOpen = 2,
        qcShutter_last = 3
    }

    public enum SyncSignal
    {
        qcSyncbExpose = 1,
        qcSyncbTrigmask = 0,
        /// <summary>
        /// Oem1 and Oem2 reuse 0 and 1, which makes them aliases of qcSyncbTrigmask and
        /// qcSyncbExpose.
        /// </summary>
        Oem1 = 0,
        Oem2 = 1,
        qcSyncb_last = 2
    }

    public enum QCamM_qcIntensifierModel
    {
        VsStdGenIIIA = 0,
        VsEbGenIIIA = 1,
        qcIt_last = 2
    }

    public enum QCamM_qcReadoutPort
    {
        qcPortNormal = 0,
        qcPortEM = 1,
        qcReadoutPort_last = 2
    }

    public enum QCamM_qcCcdType
    {
        qcCcdMonochrome = 0,
        qcCcdColorBayer = 1,
        qctype_last = 2
    }
}
