using System;
using System.Collections.Generic;
using IXVEVO.Vision.HW.PCim;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// A device found on the machine.
    /// </summary>
    public interface IDeviceItem
    {
        string DeviceID { get; }
        IntPtr DevHandle { get; }
        ItemProperties DeviceProperties { get; }
        IDictionary<string, string> ReturnDataAsDictionary();
        void GetDeviceProperties();
        void ParseAndFillFromDictionaryData(IDictionary<string, string> inComingDictionary);
    }

    /// <summary>
    /// Marks a device that lists devices of its own.
    /// </summary>
    public interface IListDevice
    {
    }
}
