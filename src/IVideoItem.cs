/*
 * Declares the contract for a display device item, combining the members of IDeviceItem and
 * IListDevice with monitor data such as resolution, EDID, backlight hours and screen bounds. It
 * also covers firmware checks and flashing, and filling the item from a WMI ManagementObject,
 * ItemProperties or a string dictionary.
 */
using IXVEVO.Vision.HW.Cntrl.Video;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;
using System.Collections.Generic;
using System.Management;

namespace IXVEVO.Vision.HW.Devices.Video
{
    /// <summary>
    /// IVideoItem defines the display device.
    /// </summary>
    public interface IVideoItem : IDeviceItem, IListDevice
    {
        IList<string> ResolutionCollection { get; set;}
        IVideoController CurrentController { get; set; }
        LogItem RunAction(string commandName, object inComingData);
        bool Copy(IVideoItem inComing);
        void Clear();
        bool IsMonitor { get; set; }
        string CurrentResolution { get; set; }
        /// <summary>
        /// Holds the monitor bounds as strings; MonitorRectAsType holds them as a RECT.
        /// </summary>
        string[] MonitorRect { get; set; }
        RECT MonitorRectAsType { get; set; }
        string VideoOutput { get; set; }
        string CapabilityString { get; set; }
        string PhysicalMonitorHandle { get; set; }
        string MonitorIdentifyNumber { get; set; }
        string BacklightHours { get; set; }
        string UID { get; set; }
        string EDIDBlock { get; set; }
        string EDIDVersion { get; set; }
        string ParentDeviceIndex { get; set; }
        string MonitorCount { get; set; }
        /// <summary>
        /// Has only a getter, so callers of the interface cannot replace it.
        /// </summary>
        DEVMODESmall InitialDisplaySettings { get; }
        void Initialize();
        /// <summary>
        /// Returns concrete VideoItem entries rather than IVideoItem.
        /// </summary>
        IList<VideoItem> GetMonitorConnections();
        void GetConnectionCount();
        void CheckForFWUpdate();
        /// <summary>
        /// With no arguments, the flash tool path is "." and the version is "any", and force is
        /// false.
        /// </summary>
        void FlashFW(string flashToolPath = ".", string versionToFlash = "any", bool force = false);
        void SetResolution(string inComingResolution);
        /// <summary>
        /// Has two overloads, taking either a WMI object or ItemProperties.
        /// </summary>
        void ParseAndFillFromCIMData(ManagementObject inComing);
        void ParseAndFillFromCIMData(ItemProperties inComing);
        void ParseAndFillFromDictionaryData(IDictionary<string, string> inComingDictionary);
        void HealthStatus();
        void GetDeviceProperties();
        void FillScalarProperties();
        void DrawMonitorIDNumberOnScreen();
        bool CheckVideoConfiguration();
    }
}
