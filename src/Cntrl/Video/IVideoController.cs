/*
 * Declares what a controller offers for one display device: the ids and name of its adapter output
 * and monitor, the monitor handle that DDC/CI calls start from, a sender for its results, and the
 * lookups, property fills and identify drawing that VideoController implements.
 */
using System;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.HW.Cntrl.Video
{
    /// <summary>
    /// Talks to Windows for one display device.
    /// </summary>
    public interface IVideoController
    {
        string VideoDeviceID { get; set; }
        string VideoDeviceInstanceID { get; set; }
        string VideoDeviceName { get; set; }
        string DeviceID { get; set; }
        string DeviceInstanceID { get; set; }
        bool IsMonitor { get; set; }
        IntPtr HMonitor { get; set; }
        LoggerEventSvc LogEventSender { get; }
        string GetDisplayDeviceName(string driverKey);
        void SetAllMonitorDeviceHandles();
        IntPtr GetMonitorHandle(string deviceName);
        ItemProperties FillAllProperties(ItemProperties inComing);
        ItemProperties FillScalarProperties(ItemProperties inComing);
        string ConvertResolutionTupleToString(Tuple<int, int> resolution);
        void DrawMonitorID(string monitorNumber, RECT monitorRect);
    }
}
