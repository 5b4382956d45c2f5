using System;
using System.Collections.Generic;

namespace IXVEVO.Vision.HW.Cntrl.Video
{
    /// <summary>
    /// A monitor on the desktop: its handle, device name and rectangle.
    /// </summary>
    public class MonitorInfo
    {
        public IntPtr Handle;
        public string DeviceName;
        public RECT Rect;
    }

    /// <summary>
    /// Single shared instance per process; callers reach it only through GetInstance.
    /// </summary>
    public class VidCntrlData
    {
        static VidCntrlData moduleData = new VidCntrlData();

        private VidCntrlData()
        {
        }

        public static VidCntrlData GetInstance()
        {
            return moduleData;
        }

        /// <summary>
        /// The monitors on the desktop, filled by VideoController.SetAllMonitorDeviceHandles.
        /// </summary>
        public List<MonitorInfo> monitorInfos = new List<MonitorInfo>();
    }
}
