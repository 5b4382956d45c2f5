// Stand-in for the Windows PC that the library runs on: the simulated machine that the WMI and
// display-stack stand-ins serve. Two monitors side by side on one video adapter: monitor 1 made by
// HP on \\.\DISPLAY1 with several modes, monitor 2 on \\.\DISPLAY2 whose adapter lists no modes,
// answering over DDC/CI; the adapter is in error. Their registry keys are in stubs/registry.
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Vision.HW.Cntrl.Video;

namespace Stubs
{
    /// <summary>
    /// One output of the adapter with the monitor on it; the mode set and VCP values are kept for
    /// as long as the process runs.
    /// </summary>
    internal class SimDisplay
    {
        public string AdapterName;
        public string MonitorString;
        public string MonitorDeviceKey;
        public IntPtr HMonitor;
        public IntPtr HPhysicalMonitor;
        public RECT Rect;
        /// <summary>width, height and refresh rate of each mode the adapter lists</summary>
        public int[][] Modes;
        public int CurrentMode;
        public uint AreaWidth;
        public uint AreaHeight;
        public string Capabilities;
        public Dictionary<byte, uint> Vcp;
    }

    internal static class SimulatedMachine
    {
        private const string MonitorClassKey = @"\Registry\Machine\System\CurrentControlSet\Control\Class\{4d36e96e-e325-11ce-bfc1-08002be10318}\";
        private const string HpMonitor = @"DISPLAY\HPN3420\5&1A2B3C4D&0&UID4353";
        private const string OtherMonitor = @"DISPLAY\ACR0524\5&1A2B3C4D&0&UID4354";
        private const string Adapter = @"PCI\VEN_10DE&DEV_1C82&SUBSYS_11BF10DE&REV_A1\4&2283F625&0&0019";

        public static readonly SimDisplay[] Displays =
        {
            new SimDisplay
            {
                AdapterName = @"\\.\DISPLAY1", MonitorString = "HP E243", MonitorDeviceKey = MonitorClassKey + "0000",
                HMonitor = (IntPtr)0x10001, HPhysicalMonitor = (IntPtr)0x20001, Rect = new RECT(0, 0, 1920, 1080),
                Modes = new[] { new[] { 1920, 1080, 60 }, new[] { 1920, 1080, 75 }, new[] { 1680, 1050, 60 }, new[] { 1280, 720, 60 }, new[] { 1280, 720, 50 }, new[] { 1024, 768, 60 }, new[] { 800, 600, 60 } },
                AreaWidth = 1920, AreaHeight = 1080,
                Capabilities = "(prot(monitor)type(lcd)model(E243)cmds(01 02 03 07 0C F3)vcp(02 04 05 08 10 12 14(05 08 0B) 16 18 1A 60(0F 11 12) C0 C6 C8 C9 D6(01 04))mccs_ver(2.1))",
                Vcp = new Dictionary<byte, uint> { { 0xC0, 5231 }, { 0xC9, 0x0102 } }
            },
            new SimDisplay
            {
                AdapterName = @"\\.\DISPLAY2", MonitorString = "K242HL", MonitorDeviceKey = MonitorClassKey + "0001",
                HMonitor = (IntPtr)0x10002, HPhysicalMonitor = (IntPtr)0x20002, Rect = new RECT(1920, 0, 3840, 1080),
                Modes = new int[0][],
                AreaWidth = 1920, AreaHeight = 1080,
                Capabilities = "(prot(monitor)type(lcd)model(K242HL)cmds(01 02 03 0C E3 F3)vcp(02 04 10 12 14 16 18 1A 60 C0 C9)mccs_ver(2.2))",
                Vcp = new Dictionary<byte, uint> { { 0xC0, 812 }, { 0xC9, 0x0201 } }
            }
        };

        /// <summary>
        /// The WMI instances of each class.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, object>[]> Wmi = new Dictionary<string, Dictionary<string, object>[]>
        {
            { "Win32_PnPEntity", new[]
                {
                    PnPEntity("HP E243", HpMonitor, "Monitor", "(Standard monitor types)", "OK", 0),
                    PnPEntity("Generic PnP Monitor", OtherMonitor, "Monitor", "(Standard monitor types)", "OK", 0),
                    PnPEntity("Simulated Display Adapter", Adapter, "Display", "Simulated", "Error", 22)
                }
            },
            { "WmiMonitorID", new[]
                {
                    MonitorID(HpMonitor, "HPN", "3420", "CNC9281XYZ", "HP E243"),
                    MonitorID(OtherMonitor, "ACR", "0524", "T0J8AA0013", "K242HL")
                }
            },
            { "WmiMonitorConnectionParams", new[]
                {
                    new Dictionary<string, object> { { "InstanceName", HpMonitor + "_0" }, { "Active", true }, { "VideoOutputTechnology", 10u } },
                    new Dictionary<string, object> { { "InstanceName", OtherMonitor + "_0" }, { "Active", true }, { "VideoOutputTechnology", 5u } }
                }
            }
        };

        private static Dictionary<string, object> PnPEntity(string name, string id, string pnpClass, string manufacturer, string status, uint errorCode)
        {
            return new Dictionary<string, object>
            {
                { "Name", name }, { "DeviceID", id }, { "PNPDeviceID", id }, { "PNPClass", pnpClass }, { "Manufacturer", manufacturer },
                { "Status", status }, { "ConfigManagerErrorCode", errorCode }, { "ErrorDescription", null }
            };
        }

        private static Dictionary<string, object> MonitorID(string id, string manufacturer, string productCode, string serial, string name)
        {
            return new Dictionary<string, object>
            {
                { "InstanceName", id + "_0" }, { "Active", true }, { "ManufacturerName", Codes(manufacturer) }, { "ProductCodeID", Codes(productCode) },
                { "SerialNumberID", Codes(serial) }, { "UserFriendlyName", Codes(name) }, { "YearOfManufacture", (ushort)2021 }
            };
        }

        /// <summary>
        /// Text as WMI gives it for monitors: UInt16 character codes padded with zeros.
        /// </summary>
        private static ushort[] Codes(string text)
        {
            return text.PadRight(16, '\0').Select(c => (ushort)c).ToArray();
        }
    }
}
