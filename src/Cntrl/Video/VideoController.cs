/*
 * Works on one display device at two levels: the adapter output named by VideoDeviceName, whose
 * display modes are read and set through user32, and the monitor behind HMonitor, reached over
 * DDC/CI through its first physical monitor. SetAllMonitorDeviceHandles fills the process-wide
 * list in VidCntrlData. GetMonitorHandle, FillAllProperties and the identify data look entries up
 * there by device name, so it must run before them. The property fills merge WMI, registry and
 * monitor answers into ItemProperties. The resolution and firmware actions report their outcome
 * only through Raise, which logs it and raises it on LogEventSender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;
using Microsoft.Win32;

namespace IXVEVO.Vision.HW.Cntrl.Video
{
    /// <summary>
    /// Talks to Windows for one display device: its display settings through user32, the monitor
    /// itself over DDC/CI through dxva2. The results of its actions are raised on LogEventSender.
    /// </summary>
    public class VideoController : IVideoController
    {
        /// <summary>
        /// Base of this module's return codes.
        /// </summary>
        private const int Code = 17000;
        /// <summary>
        /// VCP codes read for the backlight hours, and read and written as the firmware level.
        /// </summary>
        private const byte VCP_BACKLIGHT_HOURS = 0xC0;
        private const byte VCP_FIRMWARE_LEVEL = 0xC9;
        /// <summary>
        /// Static, so the identify windows of every controller in the process are shown one after
        /// another.
        /// </summary>
        private static readonly object drawLock = new object();
        private readonly ILogger LogOut = new LoggerEngine("IXVEVO.Vision.HW.Cntrl.Video.VideoController");

        public string VideoDeviceID { get; set; }
        public string VideoDeviceInstanceID { get; set; }
        public string VideoDeviceName { get; set; }
        public string DeviceID { get; set; }
        public string DeviceInstanceID { get; set; }
        public bool IsMonitor { get; set; }
        public IntPtr HMonitor { get; set; }
        public LoggerEventSvc LogEventSender { get; } = new LoggerEventSvc();

        #region display devices and monitors
        /// <summary>
        /// The adapter output (\\.\DISPLAYn) whose attached monitor's DeviceKey ends with the
        /// driver key; "" when none.
        /// </summary>
        public string GetDisplayDeviceName(string driverKey)
        {
            // Without a key there is nothing to match, so the search is skipped.
            if (string.IsNullOrEmpty(driverKey))
            {
                return string.Empty;
            }
            foreach (DISPLAY_DEVICE adapter in Adapters())
            {
                // cb must hold the struct's size before EnumDisplayDevices fills it; the same
                // struct is reused for each monitor index.
                var monitor = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
                // Passing the adapter's name lists the monitors attached to that output; the loop
                // ends when Windows reports no device at the index, and the first suffix match
                // wins.
                for (uint i = 0; NativeMethods.EnumDisplayDevices(adapter.DeviceName, i, ref monitor, 0); i++)
                {
                    if (monitor.DeviceKey.EndsWith(driverKey, StringComparison.OrdinalIgnoreCase))
                    {
                        return adapter.DeviceName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Passing null as the device lists the adapter outputs; the sequence is lazy, so each
        /// enumeration asks Windows again.
        /// </summary>
        private static IEnumerable<DISPLAY_DEVICE> Adapters()
        {
            var adapter = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
            for (uint i = 0; NativeMethods.EnumDisplayDevices(null, i, ref adapter, 0); i++)
            {
                yield return adapter;
            }
        }

        /// <summary>
        /// Adds each monitor on the desktop to VidCntrlData's monitorInfos.
        /// </summary>
        public void SetAllMonitorDeviceHandles()
        {
            // Entries are appended and never cleared here, so a second call lists the monitors
            // again and FindMonitorInfo keeps using the first entry of each name.
            NativeMethods.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData) =>
            {
                var info = new MONITORINFOEX { cbSize = Marshal.SizeOf(typeof(MONITORINFOEX)) };
                // A monitor whose info can't be read is left out; returning true keeps the
                // enumeration going.
                if (NativeMethods.GetMonitorInfo(hMonitor, ref info))
                {
                    VidCntrlData.GetInstance().monitorInfos.Add(new MonitorInfo { Handle = hMonitor, DeviceName = info.szDevice, Rect = info.rcMonitor });
                }
                return true;
            }, IntPtr.Zero);
        }

        public IntPtr GetMonitorHandle(string deviceName)
        {
            // IntPtr.Zero until SetAllMonitorDeviceHandles has listed a monitor of that name, such
            // as \\.\DISPLAY1.
            return FindMonitorInfo(deviceName)?.Handle ?? IntPtr.Zero;
        }

        private static MonitorInfo FindMonitorInfo(string deviceName)
        {
            return VidCntrlData.GetInstance().monitorInfos.FirstOrDefault(info => info.DeviceName == deviceName);
        }

        /// <summary>
        /// The first physical monitor of a monitor handle, IntPtr.Zero when none.
        /// </summary>
        private static IntPtr GetPhysicalMonitor(IntPtr hMonitor)
        {
            uint count;
            // Two calls: first the count, then an array of that size for Windows to fill; only the
            // first entry is returned.
            if (!NativeMethods.GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out count))
            {
                return IntPtr.Zero;
            }
            var monitors = new PHYSICAL_MONITOR[count];
            return NativeMethods.GetPhysicalMonitorsFromHMONITOR(hMonitor, count, monitors) ? monitors[0].hPhysicalMonitor : IntPtr.Zero;
        }
        #endregion

        #region properties
        /// <summary>
        /// The device's properties with the monitor's WMI properties and its place on the desktop.
        /// </summary>
        public ItemProperties FillAllProperties(ItemProperties inComing)
        {
            // A new list, so the caller's incoming properties stay as they were;
            // FillScalarProperties instead writes into its argument.
            var result = new ItemProperties();
            result.AddRange(inComing.Select(item => new PropertyItem(item.Name, item.Value)));
            foreach (string wmiClass in new[] { "WmiMonitorID", "WmiMonitorConnectionParams" })
            {
                foreach (ManagementObject monitor in new ManagementObjectSearcher(@"root\wmi", "SELECT * FROM " + wmiClass).Get())
                {
                    // Only instances whose InstanceName starts with this device's instance id,
                    // ignoring case, are used; without an id nothing from WMI is added.
                    // WmiMonitorConnectionParams properties go through UpdateOrAdd after those of
                    // WmiMonitorID.
                    if (string.IsNullOrEmpty(DeviceInstanceID) || !Convert.ToString(monitor["InstanceName"]).StartsWith(DeviceInstanceID, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    foreach (PropertyData property in monitor.Properties)
                    {
                        // WMI gives the monitor's names as UInt16 character codes padded with zeros.
                        var codes = property.Value as ushort[];
                        // For example {65, 66, 67, 0, 0} becomes "ABC"; any other value is kept as
                        // WMI gives it.
                        object value = codes == null ? property.Value : new string(codes.TakeWhile(c => c != 0).Select(c => (char)c).ToArray());
                        result.UpdateOrAdd(new PropertyItem(property.Name, value));
                    }
                }
            }
            // An instance id ending in "UID4353" gives "4353"; with no match the group's value is
            // empty.
            result.UpdateOrAdd(new PropertyItem("uid", Regex.Match(DeviceInstanceID ?? string.Empty, @"UID(\d+)").Groups[1].Value));
            IntPtr physicalMonitor = GetPhysicalMonitor(HMonitor);
            if (physicalMonitor != IntPtr.Zero)
            {
                result.UpdateOrAdd(new PropertyItem("hPhysicalMonitor", physicalMonitor.ToString()));
            }
            MonitorInfo info = FindMonitorInfo(VideoDeviceName);
            if (info != null)
            {
                // Left, top, right and bottom as text, from the shared monitor list; absent when
                // SetAllMonitorDeviceHandles has not listed this output.
                result.UpdateOrAdd(new PropertyItem("MonitorRect", new[] { info.Rect.left.ToString(), info.Rect.top.ToString(), info.Rect.right.ToString(), info.Rect.bottom.ToString() }));
            }
            // The zero-based position of this output among the adapter outputs Windows lists;
            // ToList takes a single snapshot of the enumeration.
            int parentIndex = Adapters().ToList().FindIndex(adapter => adapter.DeviceName == VideoDeviceName);
            if (parentIndex >= 0)
            {
                result.UpdateOrAdd(new PropertyItem("ParentDeviceIndex", parentIndex.ToString()));
            }
            // Counts every entry in the shared list, the monitors of the whole process and not
            // only this device's.
            result.UpdateOrAdd(new PropertyItem("MonitorCount", VidCntrlData.GetInstance().monitorInfos.Count.ToString()));
            return result;
        }

        /// <summary>
        /// Adds the monitor's number on the desktop, what it answers over DDC/CI and its EDID.
        /// </summary>
        public ItemProperties FillScalarProperties(ItemProperties inComing)
        {
            // "\\.\DISPLAY2" gives "2"; a name with more after the number, such as
            // \\.\DISPLAY2\Monitor0, does not match.
            Match number = Regex.Match(VideoDeviceName ?? string.Empty, @"^\\\\\.\\DISPLAY(\d+)$");
            if (number.Success)
            {
                inComing.UpdateOrAdd(new PropertyItem("MonitorIdentifyNumber", number.Groups[1].Value));
            }
            // Each DDC/CI call below that fails, also when there is no physical monitor, just
            // leaves its property out.
            IntPtr physicalMonitor = GetPhysicalMonitor(HMonitor);
            uint length, current, maximum;
            if (NativeMethods.GetCapabilitiesStringLength(physicalMonitor, out length))
            {
                // Sized from the length the monitor reported, and that same length is passed to
                // the reply call.
                var capabilities = new StringBuilder((int)length);
                if (NativeMethods.CapabilitiesRequestAndCapabilitiesReply(physicalMonitor, capabilities, length))
                {
                    inComing.UpdateOrAdd(new PropertyItem("CapabilityString", capabilities.ToString()));
                }
            }
            // Only the current value is kept; the maximum is not used.
            if (NativeMethods.GetVCPFeatureAndVCPFeatureReply(physicalMonitor, VCP_BACKLIGHT_HOURS, IntPtr.Zero, out current, out maximum))
            {
                inComing.UpdateOrAdd(new PropertyItem("BacklightHours", current.ToString()));
            }
            // Registry.GetValue gives null when the key is missing and the given default null when
            // the value is; anything that is not a byte array is ignored.
            var edid = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\" + DeviceInstanceID + @"\Device Parameters", "EDID", null) as byte[];
            // At least 20 bytes, so indexes 18 and 19 exist; the block is stored as hex without
            // dashes, {0x00, 0xFF} giving "00FF", and bytes 18 and 19 of 1 and 4 give "1.4".
            if (edid != null && edid.Length >= 20)
            {
                inComing.UpdateOrAdd(new PropertyItem("EdidBlock", BitConverter.ToString(edid).Replace("-", string.Empty)));
                // Bytes 18 and 19 of the EDID are its version and revision.
                inComing.UpdateOrAdd(new PropertyItem("EdidVersion", edid[18] + "." + edid[19]));
            }
            return inComing;
        }
        #endregion

        #region resolutions
        private static IEnumerable<DEVMODE> Modes(string deviceName)
        {
            // dmSize must be set before EnumDisplaySettings fills the struct; indexes from 0
            // upward are asked until Windows reports no mode there.
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            for (int i = 0; NativeMethods.EnumDisplaySettings(deviceName, i, ref mode); i++)
            {
                yield return mode;
            }
        }

        /// <summary>
        /// Fills the settings with the display's current mode.
        /// </summary>
        public void FillDisplaySettings(string deviceName, ref DEVMODESmall settings)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            // On failure settings is left as the caller had it, so GetCurrentResolution then gives
            // 0 x 0 from its fresh struct.
            if (NativeMethods.EnumDisplaySettings(deviceName, NativeMethods.ENUM_CURRENT_SETTINGS, ref mode))
            {
                settings = new DEVMODESmall { dmBitsPerPel = mode.dmBitsPerPel, dmPelsWidth = mode.dmPelsWidth, dmPelsHeight = mode.dmPelsHeight, dmDisplayFrequency = mode.dmDisplayFrequency };
            }
        }

        /// <summary>
        /// The distinct sizes of the display's modes.
        /// </summary>
        public IList<Tuple<int, int>> FillVideoResolutions(string deviceName)
        {
            // Tuples compare by value, so modes that differ only in colour depth or refresh rate,
            // such as 1920 x 1080 at 60 and at 75 Hz, give one entry.
            return Modes(deviceName).Select(mode => Tuple.Create(mode.dmPelsWidth, mode.dmPelsHeight)).Distinct().ToList();
        }

        /// <summary>
        /// The monitor's current size over DDC/CI, as the only item; empty when it doesn't answer.
        /// </summary>
        public IList<Tuple<int, int>> FillVideoResolutions(IntPtr hMonitor)
        {
            RESOLUTION current = GetCurrentResolution(hMonitor);
            var result = new List<Tuple<int, int>>();
            // A failed DDC/CI query leaves the size at 0 x 0, which this check drops.
            if (current.width > 0 && current.height > 0)
            {
                result.Add(Tuple.Create(current.width, current.height));
            }
            return result;
        }

        public RESOLUTION GetCurrentResolution(string deviceName)
        {
            var settings = new DEVMODESmall();
            FillDisplaySettings(deviceName, ref settings);
            return new RESOLUTION { width = settings.dmPelsWidth, height = settings.dmPelsHeight };
        }

        public RESOLUTION GetCurrentResolution(IntPtr hMonitor)
        {
            IntPtr physicalMonitor = GetPhysicalMonitor(hMonitor);
            uint minimum, width, height, maximum;
            var result = new RESOLUTION();
            // Both width and height must be answered, else both stay 0; the minimum and maximum
            // are read but not used.
            if (NativeMethods.GetMonitorDisplayAreaSize(physicalMonitor, NativeMethods.MC_WIDTH, out minimum, out width, out maximum)
                && NativeMethods.GetMonitorDisplayAreaSize(physicalMonitor, NativeMethods.MC_HEIGHT, out minimum, out height, out maximum))
            {
                result.width = (int)width;
                result.height = (int)height;
            }
            return result;
        }

        public string ConvertResolutionTupleToString(Tuple<int, int> resolution)
        {
            // (1920, 1080) gives "1920 x 1080", a form that SetResolution accepts back.
            return string.Format("{0} x {1}", resolution.Item1, resolution.Item2);
        }

        /// <summary>
        /// Applies the display's first mode of the size given as "W x H", keeping the initial mode
        /// first if none is kept yet.
        /// </summary>
        public void SetResolution(string deviceName, string resolution, ref DEVMODESmall initialSettings)
        {
            // Spaces around the numbers and the x are allowed: " 1024x768 " parses to 1024 and
            // 768.
            Match size = Regex.Match(resolution ?? string.Empty, @"^\s*(\d+)\s*x\s*(\d+)\s*$");
            if (!size.Success)
            {
                Raise(LogSeverity.Error, Code + 910001, "SetResolution", string.Format("\"{0}\" is not a resolution of the form W x H", resolution));
                return;
            }
            // A width of 0 means no mode is kept yet, so only the first call stores the mode in
            // use before any change.
            if (initialSettings.dmPelsWidth == 0)
            {
                FillDisplaySettings(deviceName, ref initialSettings);
            }
            // Digit strings beyond int's range make int.Parse throw OverflowException out of the
            // method instead of raising an error.
            int width = int.Parse(size.Groups[1].Value), height = int.Parse(size.Groups[2].Value);
            List<DEVMODE> matching = Modes(deviceName).Where(mode => mode.dmPelsWidth == width && mode.dmPelsHeight == height).ToList();
            if (matching.Count == 0)
            {
                Raise(LogSeverity.Error, Code + 910002, "SetResolution", string.Format("{0} does not list the resolution {1} x {2}", deviceName, width, height));
                return;
            }
            // The first listed mode of that size, whatever its colour depth and refresh rate.
            DEVMODE chosen = matching[0];
            // CDS_UPDATEREGISTRY applies the mode now and also stores it in the registry for the
            // device.
            int result = NativeMethods.ChangeDisplaySettingsEx(deviceName, ref chosen, IntPtr.Zero, NativeMethods.CDS_UPDATEREGISTRY, IntPtr.Zero);
            if (result != NativeMethods.DISP_CHANGE_SUCCESSFUL)
            {
                Raise(LogSeverity.Error, Code + 910003, "SetResolution", string.Format("{0} refused the resolution {1} x {2} ({3})", deviceName, width, height, result));
                return;
            }
            Raise(LogSeverity.Information, Code + 700001, "SetResolution", string.Format("Resolution of {0} changed to {1} x {2}", deviceName, width, height));
        }
        #endregion

        #region firmware
        /// <summary>
        /// The firmware levels listed for this monitor's model (the hardware id in its instance id)
        /// in the firmware catalogue; empty when the model isn't listed.
        /// </summary>
        private List<Version> CatalogueLevels()
        {
            // The second backslash-separated part of the instance id: "DISPLAY\ABC1234\5&1" gives
            // "ABC1234"; with no backslash the model is null and no line matches.
            string model = (DeviceInstanceID ?? string.Empty).Split('\\').ElementAtOrDefault(1);
            using (var reader = new StreamReader(typeof(VideoController).Assembly.GetManifestResourceStream("FirmwareCatalogue.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Fields are split on any whitespace: a line "ABC1234 1.2 1.10" gives levels
                    // 1.2 and 1.10. The first line for the model wins, and a level Version.Parse
                    // can't read throws.
                    string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length > 1 && fields[0] == model)
                    {
                        return fields.Skip(1).Select(Version.Parse).ToList();
                    }
                }
            }
            return new List<Version>();
        }

        /// <summary>
        /// Reads the monitor's firmware level over DDC/CI: the version in the high byte, the
        /// revision in the low byte.
        /// </summary>
        private bool ReadFirmwareLevel(out Version level)
        {
            uint current, maximum;
            bool answered = NativeMethods.GetVCPFeatureAndVCPFeatureReply(GetPhysicalMonitor(HMonitor), VCP_FIRMWARE_LEVEL, IntPtr.Zero, out current, out maximum);
            // 0x0102 gives level 1.2; the level is set even when the monitor did not answer, so
            // callers use it only when true is returned.
            level = new Version((int)(current >> 8), (int)(current & 0xFF));
            if (!answered)
            {
                Raise(LogSeverity.Warning, Code + 600002, "Firmware", string.Format("{0} does not answer for its firmware level", VideoDeviceName));
            }
            return answered;
        }

        public void CheckForFWUpdate()
        {
            List<Version> levels = CatalogueLevels();
            Version current;
            // With no listed levels the monitor is not asked at all.
            if (levels.Count == 0)
            {
                Raise(LogSeverity.Warning, Code + 600001, "CheckForFWUpdate", string.Format("No firmware is listed for {0}", DeviceInstanceID));
            }
            else if (ReadFirmwareLevel(out current))
            {
                // Versions compare by number, not text: with levels 1.2 and 1.10 the newest is
                // 1.10, which is newer than a current 1.3.
                Version newest = levels.Max();
                string text = newest > current ? "A firmware update is available for {0}: level {1}, newest {2}" : "The firmware of {0} is up to date: level {1}, newest {2}";
                Raise(LogSeverity.Information, Code + 700002, "CheckForFWUpdate", string.Format(text, VideoDeviceName, current, newest));
            }
        }

        /// <summary>
        /// Writes a listed firmware level ("any": the newest) to the monitor, when it is newer than
        /// the monitor's or when forced.
        /// </summary>
        public void FlashFW(string versionToFlash, bool force)
        {
            List<Version> levels = CatalogueLevels();
            // DefaultIfEmpty gives a single null when nothing is listed, so Max is null and "any"
            // ends in the not-listed error. A named level must equal the listed Version's text
            // exactly, so "1.2" does not find a listed 1.2.0.
            Version target = versionToFlash == "any" ? levels.DefaultIfEmpty().Max() : levels.Find(level => level.ToString() == versionToFlash);
            Version current;
            if (target == null)
            {
                Raise(LogSeverity.Error, Code + 910004, "FlashFW", string.Format("Firmware level {0} is not listed for {1}", versionToFlash, DeviceInstanceID));
            }
            else if (!ReadFirmwareLevel(out current))
            {
                return;
            }
            else if (target <= current && !force)
            {
                // Reached when the target is the same as or older than the monitor's level and
                // force is false; force skips this check.
                Raise(LogSeverity.Warning, Code + 600003, "FlashFW", string.Format("Firmware level {0} is not newer than level {1} of {2}", target, current, VideoDeviceName));
            }
            else if (!NativeMethods.SetVCPFeature(GetPhysicalMonitor(HMonitor), VCP_FIRMWARE_LEVEL, (uint)(target.Major << 8 | target.Minor)))
            {
                // Reached when SetVCPFeature returns false; the level goes out as major << 8 |
                // minor, 1.10 as 0x010A, which holds only for minor values up to 255.
                Raise(LogSeverity.Error, Code + 910005, "FlashFW", string.Format("{0} refused firmware level {1}", VideoDeviceName, target));
            }
            else
            {
                // current is the level read before writing; the monitor is not read again after
                // the write.
                Raise(LogSeverity.Information, Code + 700003, "FlashFW", string.Format("Flashed {0} from firmware level {1} to {2}", VideoDeviceName, current, target));
            }
        }
        #endregion

        /// <summary>
        /// Shows the monitor's number, large, in a borderless topmost window on its rectangle for a
        /// few seconds.
        /// </summary>
        public void DrawMonitorID(string monitorNumber, RECT monitorRect)
        {
            // A missing number, or a rectangle with no width or height, only raises a warning,
            // which still carries the DrawMonitorID component.
            if (string.IsNullOrEmpty(monitorNumber) || monitorRect.right <= monitorRect.left || monitorRect.bottom <= monitorRect.top)
            {
                Raise(LogSeverity.Warning, Code + 600004, "DrawMonitorID", string.Format("{0} has no monitor number or rectangle to show", VideoDeviceName));
                return;
            }
            // Mono's text layout is not thread-safe, so the monitors' windows are shown one at a time.
            lock (drawLock)
            {
                // StartPosition Manual makes the form keep the Bounds set below instead of a
                // position Windows picks.
                using (var form = new Form { FormBorderStyle = FormBorderStyle.None, TopMost = true, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, BackColor = Color.Black })
                using (var timer = new Timer { Interval = 3000 })
                {
                    form.Bounds = Rectangle.FromLTRB(monitorRect.left, monitorRect.top, monitorRect.right, monitorRect.bottom);
                    // The number is drawn half as tall as the monitor: a rectangle 1080 pixels
                    // high gives a 540-pixel font.
                    form.Controls.Add(new Label { Text = monitorNumber, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, Font = new Font(FontFamily.GenericSansSerif, (monitorRect.bottom - monitorRect.top) / 2, GraphicsUnit.Pixel) });
                    timer.Tick += (sender, e) => form.Close();
                    // The 3-second timer starts only once the form is shown, and its tick closes
                    // the form, which ends Application.Run.
                    form.Shown += (sender, e) => timer.Start();
                    // Application.Run runs its own message loop on this thread until the form
                    // closes, so the call lasts about 3 seconds and holds drawLock that long.
                    Application.Run(form);
                }
            }
            // Raised after the lock is released, so a listener reacting to it does not hold up
            // other controllers' windows.
            Raise(LogSeverity.Information, Code + 700004, "DrawMonitorID", string.Format("Showed monitor number {0} on {1}", monitorNumber, VideoDeviceName));
        }

        /// <summary>
        /// Logs the result of an action and raises it to the listeners: Error and Warning as such,
        /// anything else as Notify.
        /// </summary>
        private void Raise(LogSeverity severity, int returnCode, string component, string message)
        {
            // The LogItem that LogOut returns gets the action's name as its Component before it is
            // raised.
            LogItem item = LogOut.Log(severity, returnCode, message, null, null, 100);
            item.Component = component;
            var e = new LoggerEventArgs(item);
            if (severity == LogSeverity.Error)
            {
                LogEventSender.OnError(e);
            }
            else if (severity == LogSeverity.Warning)
            {
                LogEventSender.OnWarning(e);
            }
            else
            {
                // Information and any other severity that is neither Error nor Warning go out as
                // Notify.
                LogEventSender.OnNotify(e);
            }
        }
    }
}
