/*
 * The serialization part of QCamM_SettingsEx: the values of its native settings struct are written
 * out, never the pointer, and come back in a newly allocated native struct.
 */
using System;
using System.Runtime.Serialization;

namespace QCamManagedDriver
{
    public partial class QCamM_SettingsEx
    {
        unsafe protected QCamM_SettingsEx(SerializationInfo info, StreamingContext context)
        {
            UInt32[] values = (UInt32[])info.GetValue("nativeSettings", typeof(UInt32[]));

            this.pNatSetEx = null;
            if (values != null)
            {
                this.pNatSetEx = (QCam_SettingsEx*)Module1.AllocateObject((ulong)sizeof(QCam_SettingsEx));
                for (int i = 0; i < values.Length; i++)
                {
                    ((UInt32*)this.pNatSetEx)[i] = values[i];
                }
            }
        }

        unsafe public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            UInt32[] values = null;

            if (pNatSetEx != null)
            {
                values = new UInt32[sizeof(QCam_SettingsEx) / sizeof(UInt32)];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = ((UInt32*)pNatSetEx)[i];
                }
            }
            info.AddValue("nativeSettings", values);
        }
    }
}
