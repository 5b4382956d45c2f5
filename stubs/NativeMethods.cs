// Stand-in for the Windows display stack (user32 and dxva2): the Win32 functions that
// VideoController calls, under their Win32 names and signatures with the interop structs they
// take, answered from the simulated machine (SimulatedMachine.cs). On Windows this file would
// hold their DllImport declarations.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Stubs;

namespace IXVEVO.Vision.HW.Cntrl.Video
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DISPLAY_DEVICE
    {
        public int cb;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
        public int StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct MONITORINFOEX
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szDevice;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct PHYSICAL_MONITOR
    {
        public IntPtr hPhysicalMonitor;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szPhysicalMonitorDescription;
    }

    internal static class NativeMethods
    {
        public const int ENUM_CURRENT_SETTINGS = -1;
        public const int DISP_CHANGE_SUCCESSFUL = 0;
        public const int DISP_CHANGE_BADMODE = -2;
        public const uint CDS_UPDATEREGISTRY = 0x1;
        public const int DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x1;
        public const int DM_BITSPERPEL_PELSWIDTH_PELSHEIGHT_DISPLAYFREQUENCY = 0x5C0000;
        /// <summary>MC_SIZE_TYPE</summary>
        public const uint MC_WIDTH = 0;
        public const uint MC_HEIGHT = 1;

        public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);

        private static SimDisplay ByName(string deviceName)
        {
            return SimulatedMachine.Displays.FirstOrDefault(display => display.AdapterName == deviceName);
        }

        private static SimDisplay ByMonitor(IntPtr hMonitor)
        {
            return SimulatedMachine.Displays.FirstOrDefault(display => display.HMonitor == hMonitor);
        }

        private static SimDisplay ByPhysicalMonitor(IntPtr hPhysicalMonitor)
        {
            return SimulatedMachine.Displays.FirstOrDefault(display => display.HPhysicalMonitor == hPhysicalMonitor);
        }

        // user32

        /// <summary>
        /// lpDevice null lists the adapter outputs; an output's name lists the monitor on it.
        /// </summary>
        public static bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags)
        {
            // Unlike Windows, this stub ignores dwFlags, never sets DeviceID and reports every
            // output as attached to the desktop. It also lists only one monitor per output, at
            // index 0.
            SimDisplay display = lpDevice == null ? SimulatedMachine.Displays.ElementAtOrDefault((int)iDevNum) : (iDevNum == 0 ? ByName(lpDevice) : null);
            if (display == null)
            {
                return false;
            }
            lpDisplayDevice.StateFlags = DISPLAY_DEVICE_ATTACHED_TO_DESKTOP;
            lpDisplayDevice.DeviceName = lpDevice == null ? display.AdapterName : display.AdapterName + @"\Monitor0";
            lpDisplayDevice.DeviceString = lpDevice == null ? "Simulated Display Adapter" : display.MonitorString;
            lpDisplayDevice.DeviceKey = lpDevice == null ? @"\Registry\Machine\System\CurrentControlSet\Control\Video\{5A1C0D4E-0000-0000-0000-000000000000}\000" + iDevNum : display.MonitorDeviceKey;
            return true;
        }

        /// <summary>
        /// In this stub hdc and lprcClip are ignored and the callback always gets a zero DC, unlike
        /// Windows, which limits the enumeration to them.
        /// </summary>
        public static bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData)
        {
            foreach (SimDisplay display in SimulatedMachine.Displays)
            {
                RECT rect = display.Rect;
                if (!lpfnEnum(display.HMonitor, IntPtr.Zero, ref rect, dwData))
                {
                    break;
                }
            }
            return true;
        }

        public static bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX lpmi)
        {
            SimDisplay display = ByMonitor(hMonitor);
            if (display == null)
            {
                return false;
            }
            // Here the work area equals the full monitor rectangle and cbSize goes unchecked;
            // Windows subtracts taskbars from rcWork and requires cbSize to be set.
            lpmi.rcMonitor = display.Rect;
            lpmi.rcWork = display.Rect;
            lpmi.dwFlags = display == SimulatedMachine.Displays[0] ? 1u : 0u;
            lpmi.szDevice = display.AdapterName;
            return true;
        }

        public static bool EnumDisplaySettings(string deviceName, int iModeNum, ref DEVMODE lpDevMode)
        {
            SimDisplay display = ByName(deviceName);
            int index = iModeNum == ENUM_CURRENT_SETTINGS && display != null ? display.CurrentMode : iModeNum;
            if (display == null || index < 0 || index >= display.Modes.Length)
            {
                return false;
            }
            // Only these four fields are written, with a fixed 32 bits per pixel; Windows also
            // fills other fields such as dmDeviceName.
            lpDevMode.dmFields = DM_BITSPERPEL_PELSWIDTH_PELSHEIGHT_DISPLAYFREQUENCY;
            lpDevMode.dmBitsPerPel = 32;
            lpDevMode.dmPelsWidth = display.Modes[index][0];
            lpDevMode.dmPelsHeight = display.Modes[index][1];
            lpDevMode.dmDisplayFrequency = display.Modes[index][2];
            return true;
        }

        public static int ChangeDisplaySettingsEx(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd, uint dwflags, IntPtr lParam)
        {
            SimDisplay display = ByName(lpszDeviceName);
            int width = lpDevMode.dmPelsWidth, height = lpDevMode.dmPelsHeight, frequency = lpDevMode.dmDisplayFrequency;
            // A null device name fails here, whereas Windows applies the change to the primary
            // display. This stub also ignores dwflags and dmFields and accepts only an exact
            // width, height and frequency match.
            int index = display == null ? -1 : Array.FindIndex(display.Modes, mode => mode[0] == width && mode[1] == height && mode[2] == frequency);
            if (index < 0)
            {
                return DISP_CHANGE_BADMODE;
            }
            display.CurrentMode = index;
            return DISP_CHANGE_SUCCESSFUL;
        }

        // dxva2

        public static bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, out uint pdwNumberOfPhysicalMonitors)
        {
            pdwNumberOfPhysicalMonitors = ByMonitor(hMonitor) == null ? 0u : 1u;
            return pdwNumberOfPhysicalMonitors > 0;
        }

        public static bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint dwPhysicalMonitorArraySize, [Out] PHYSICAL_MONITOR[] pPhysicalMonitorArray)
        {
            SimDisplay display = ByMonitor(hMonitor);
            if (display == null || dwPhysicalMonitorArraySize < 1)
            {
                return false;
            }
            pPhysicalMonitorArray[0].hPhysicalMonitor = display.HPhysicalMonitor;
            pPhysicalMonitorArray[0].szPhysicalMonitorDescription = display.MonitorString;
            return true;
        }

        public static bool GetCapabilitiesStringLength(IntPtr hMonitor, out uint pdwCapabilitiesStringLengthInCharacters)
        {
            SimDisplay display = ByPhysicalMonitor(hMonitor);
            pdwCapabilitiesStringLengthInCharacters = display == null ? 0u : (uint)display.Capabilities.Length + 1;
            return display != null;
        }

        public static bool CapabilitiesRequestAndCapabilitiesReply(IntPtr hMonitor, StringBuilder pszASCIICapabilitiesString, uint dwCapabilitiesStringLengthInCharacters)
        {
            SimDisplay display = ByPhysicalMonitor(hMonitor);
            if (display == null || dwCapabilitiesStringLengthInCharacters <= display.Capabilities.Length)
            {
                return false;
            }
            pszASCIICapabilitiesString.Append(display.Capabilities);
            return true;
        }

        public static bool GetVCPFeatureAndVCPFeatureReply(IntPtr hMonitor, byte bVCPCode, IntPtr pvct, out uint pdwCurrentValue, out uint pdwMaximumValue)
        {
            SimDisplay display = ByPhysicalMonitor(hMonitor);
            pdwCurrentValue = 0;
            // The maximum is a fixed 0xFFFF and pvct is never written, whereas Windows reports the
            // monitor's own maximum and code type.
            pdwMaximumValue = 0xFFFF;
            return display != null && display.Vcp.TryGetValue(bVCPCode, out pdwCurrentValue);
        }

        public static bool SetVCPFeature(IntPtr hMonitor, byte bVCPCode, uint dwNewValue)
        {
            SimDisplay display = ByPhysicalMonitor(hMonitor);
            if (display == null || !display.Vcp.ContainsKey(bVCPCode))
            {
                return false;
            }
            display.Vcp[bVCPCode] = dwNewValue;
            return true;
        }

        public static bool GetMonitorDisplayAreaSize(IntPtr hMonitor, uint stSizeType, out uint pdwMinimumWidthOrHeight, out uint pdwCurrentWidthOrHeight, out uint pdwMaximumWidthOrHeight)
        {
            SimDisplay display = ByPhysicalMonitor(hMonitor);
            // In this stub the minimum, current and maximum are always the same value, unlike a
            // monitor that reports a real range.
            pdwCurrentWidthOrHeight = display == null ? 0u : (stSizeType == MC_WIDTH ? display.AreaWidth : display.AreaHeight);
            pdwMinimumWidthOrHeight = pdwCurrentWidthOrHeight;
            pdwMaximumWidthOrHeight = pdwCurrentWidthOrHeight;
            return display != null;
        }
    }
}
