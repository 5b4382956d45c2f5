/*
 * Exercises the construction and command surface of VideoItem against WMI Win32_PnPEntity results,
 * which come back in a fixed order (monitor 1, monitor 2, adapter) that every test indexes into.
 * Items are built four ways: from a DeviceItem, from a raw ManagementObject, from ItemProperties,
 * and by copying or reloading a dictionary. Most behaviour is reached through RunAction, which
 * takes a command name and argument and reports the outcome as a LogItem with a severity, data and
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Video;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DeviceItemTests
{
    /// <summary>
    /// The display devices of the simulated machine, built as the product builds them: the two
    /// monitors, then the adapter.
    /// </summary>
    public static List<VideoItem> FoundItems()
    {
        // Each WMI result is parsed into a DeviceItem and then wrapped in a VideoItem, so the list
        // keeps the searcher's order; the positional indexes used by the tests depend on it.
        return new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity").Get().Select(device =>
        {
            var deviceItem = new DeviceItem();
            deviceItem.ParseAndFillFromCIMData(new ItemProperties(device));
            return new VideoItem(deviceItem);
        }).ToList();
    }

    [Fact]
    public void BuildsAnItemFromEachFoundDevice()
    {
        List<VideoItem> items = FoundItems();
        // Order matters: the two monitors come first and the adapter last.
        VideoItem hp = items[0], other = items[1], adapter = items[2];

        Assert.Equal(@"\\.\DISPLAY1", hp.DeviceName);
        Assert.NotEqual(IntPtr.Zero, hp.DevHandle);
        Assert.True(hp.IsMonitor);
        Assert.Equal("IXVEVO", hp.Manufacturer);
        Assert.Equal("HP E243", hp.DeviceProperties.GetValueByName("Model"));
        Assert.Equal("CNC9281XYZ", hp.DeviceProperties.GetValueByName("SerialNumber"));
        Assert.Equal(new[] { "0", "0", "1920", "1080" }, hp.MonitorRect);
        // The physical monitor handle is held as a string, so "not set" shows up as an empty
        // string rather than IntPtr.Zero.
        Assert.NotEqual(string.Empty, hp.PhysicalMonitorHandle);
        Assert.Equal("4353", hp.UID);

        Assert.Equal(@"\\.\DISPLAY2", other.DeviceName);
        Assert.Equal("ACR", other.Manufacturer);
        // MonitorRectAsType is the typed form of the same rectangle whose string form is checked
        // above; its left edge here is 1920.
        Assert.Equal("1920", other.MonitorRectAsType.left.ToString());

        Assert.False(adapter.IsMonitor);
        // The adapter is not a monitor, so it gets no display name and an empty rectangle instead
        // of a default one.
        Assert.Equal(string.Empty, adapter.DeviceName);
        Assert.Empty(adapter.MonitorRect);
    }

    [Fact]
    public void BuildsAnItemFromWmiDataAndFromAnotherItem()
    {
        ManagementObject hpData = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity").Get()[0];
        var fromWmi = new VideoItem();
        // Feeding the raw ManagementObject through RunAction fills the identity and monitor fields
        // directly.
        Assert.Equal("800000", fromWmi.RunAction("ParseAndFillFromCIMData", hpData).ReturnCode);
        Assert.Equal(@"\\.\DISPLAY1", fromWmi.DeviceName);
        Assert.True(fromWmi.IsMonitor);
        // That path adds no Model property, whereas FoundItems, which goes through DeviceItem and
        // ItemProperties, does.
        Assert.False(fromWmi.PropertyExists("Model"));

        // The cast to IVideoItem selects the copy constructor rather than the DeviceItem one, and
        // the copy keeps both the properties and the device handle.
        var copy = new VideoItem((IVideoItem)FoundItems()[0]);
        Assert.Equal("HP E243", copy.DeviceProperties.GetValueByName("Model"));
        Assert.NotEqual(IntPtr.Zero, copy.DevHandle);

        var fromDictionary = new VideoItem();
        // A round trip through ReturnDataAsDictionary is enough to rebuild the name and the
        // monitor flag.
        fromDictionary.ParseAndFillFromDictionaryData(copy.ReturnDataAsDictionary());
        Assert.Equal(@"\\.\DISPLAY1", fromDictionary.DeviceName);
        Assert.True(fromDictionary.IsMonitor);
    }

    [Fact]
    public void GetDevicePropertiesRereadsTheDeviceAndItsVideoProperties()
    {
        var item = new VideoItem(new ItemProperties(new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity").Get()[0]));
        // Status is dirtied first so the assertion below proves GetDeviceProperties rewrote it
        // from the device.
        item.Status = "changed";
        Assert.Equal(LogSeverity.Normal, item.RunAction("GetDeviceProperties", null).Severity);
        Assert.Equal("OK", item.Status);
        Assert.Equal("HP E243", item.DeviceProperties.GetValueByName("Model"));
        Assert.Equal("IXVEVO", item.Manufacturer);
    }

    [Fact]
    public void FillScalarPropertiesReadsTheMonitorAndItsEdid()
    {
        List<VideoItem> items = FoundItems();
        items.ForEach(item => item.FillScalarProperties());
        VideoItem hp = items[0];

        Assert.Equal("1", hp.MonitorIdentifyNumber);
        Assert.StartsWith("(prot(monitor)", hp.CapabilityString);
        Assert.Equal("5231", hp.BacklightHours);
        Assert.StartsWith("00FFFFFFFFFFFF00", hp.EDIDBlock);
        // 256 hex characters are one 128-byte EDID block, starting with the fixed EDID header
        // checked above.
        Assert.Equal(256, hp.EDIDBlock.Length);
        Assert.Equal("1.4", hp.EDIDVersion);
        Assert.Equal("2", items[1].MonitorIdentifyNumber);
        // The adapter has no monitor number or EDID, so both come back as empty strings rather
        // than failing.
        Assert.Equal(string.Empty, items[2].MonitorIdentifyNumber);
        Assert.Equal(string.Empty, items[2].EDIDVersion);
    }

    [Fact]
    public void PropertyCommandsReadAndWriteTheItem()
    {
        List<VideoItem> items = FoundItems();
        VideoItem item = items[0];

        // Before anything sets it, reading CurrentResolution is reported as an error rather than
        // returning an empty value.
        Assert.Equal(LogSeverity.Error, item.RunAction("get_CurrentResolution", null).Severity);
        item.RunAction("set_CurrentResolution", "1024 x 768");
        Assert.Equal("1024 x 768", item.RunAction("get_CurrentResolution", null).Data);
        // An empty collection is rejected; the one-entry list below is accepted and read back
        // unchanged.
        Assert.Equal(LogSeverity.Error, item.RunAction("set_ResolutionCollection", new List<string>()).Severity);
        item.RunAction("set_ResolutionCollection", new List<string> { "800 x 600" });
        Assert.Equal(new[] { "800 x 600" }, (IList<string>)item.RunAction("get_ResolutionCollection", null).Data);

        // A setter returns the value it stored in Data.
        LogItem setResult = item.RunAction("set_IsMonitor", false);
        Assert.Equal(LogSeverity.Normal, setResult.Severity);
        Assert.Equal(false, setResult.Data);
        Assert.Equal(false, item.RunAction("get_IsMonitor", null).Data);

        var dictionary = (IDictionary<string, string>)item.RunAction("ReturnDataAsDictionary", null).Data;
        Assert.Equal("1024 x 768", dictionary["CurrentResolution"]);
        // The rectangle is flattened to comma-separated numbers in the dictionary form.
        Assert.Equal("0,0,1920,1080", dictionary["MonitorRect"]);

        VideoItem other = items[1];
        // Copy takes the device ID and handle from the source item, and a null source is an error.
        Assert.Equal(LogSeverity.Normal, other.RunAction("Copy", item).Severity);
        Assert.Equal(item.DeviceID, other.DeviceID);
        Assert.Equal(item.DevHandle, other.DevHandle);
        Assert.Equal(LogSeverity.Error, other.RunAction("Copy", null).Severity);

        Assert.Equal(LogSeverity.Normal, item.RunAction("Clear", null).Severity);
        Assert.Equal(string.Empty, item.DeviceID);
        Assert.Equal(IntPtr.Zero, item.DevHandle);
        // After item is cleared, other still holds the resolution it copied, so the copy did not
        // keep a link back to item.
        Assert.Equal("1024 x 768", other.CurrentResolution);
    }

    [Fact]
    public void ConnectionCommandsAnswerAsWritten()
    {
        VideoItem item = FoundItems()[0];
        LogItem connections = item.RunAction("GetMonitorConnections", null);
        Assert.Equal(LogSeverity.Normal, connections.Severity);
        Assert.Empty((IList<VideoItem>)connections.Data);
        // GetConnectionCount hands back the very same LogItem instance that GetMonitorConnections
        // produced.
        Assert.Same(connections, item.RunAction("GetConnectionCount", null));
    }

    [Fact]
    public void OtherCommandsRunAsBaseDeviceActions()
    {
        VideoItem item = FoundItems()[0];
        // Commands VideoItem does not handle itself fall through to the base device actions, which
        // here update Status from the dictionary.
        LogItem result = item.RunAction("ParseAndFillFromDictionaryData", new Dictionary<string, string> { { "Status", "Degraded" } });
        Assert.Equal(LogSeverity.Normal, result.Severity);
        Assert.Equal("Degraded", item.Status);

        result = item.RunAction("NoSuchCommand", null);
        Assert.Equal(LogSeverity.Error, result.Severity);
        // An unknown command yields an error whose message names it.
        Assert.Contains("NoSuchCommand", result.LogMessage);
    }
}
