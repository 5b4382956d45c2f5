/*
 * Drives the display-facing commands of VideoItem (resolution enumeration and switching, health
 * checks, notifications, the monitor-number overlay and firmware checks and flashing) against the
 * same three devices. Many results are observed indirectly: through Trace output, through
 * LogEventSender events, or by running Initialize again to reread state. Tests that change the
 * display mode restore it in a finally block, because a mode change outlives the test.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXVEVO.Vision.HW.Devices.Video;
using IXVEVO.Vision.Utils.Logging;
using Xunit;

public class VideoControllerTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts from freshly built items.
    /// </summary>
    private readonly List<VideoItem> items = DeviceItemTests.FoundItems();

    [Fact]
    public void InitializeReadsTheResolutions()
    {
        // Initialize is run on all three items, including the adapter, and must succeed for each.
        items.ForEach(item => Assert.Equal(LogSeverity.Normal, item.RunAction("Initialize", null).Severity));
        VideoItem hp = items[0];
        Assert.Equal(new[] { "1920 x 1080", "1680 x 1050", "1280 x 720", "1024 x 768", "800 x 600" }, hp.ResolutionCollection);
        Assert.Equal("1920 x 1080", hp.CurrentResolution);
        Assert.Equal(60, hp.InitialDisplaySettings.dmDisplayFrequency);

        // The adapter of monitor 2 lists no modes: its size comes over DDC/CI.
        Assert.Equal(new[] { "1920 x 1080" }, items[1].ResolutionCollection);
        Assert.Equal("1920 x 1080", items[1].CurrentResolution);

        // The adapter never gets a resolution list, so reading it is still an error after
        // Initialize.
        Assert.Equal(LogSeverity.Error, items[2].RunAction("get_ResolutionCollection", null).Severity);
    }

    [Fact]
    public void SetResolutionChangesTheMode()
    {
        VideoItem hp = items[0];
        // The restore in finally puts the monitor back to 1920 x 1080 even when an assertion fails
        // partway through.
        try
        {
            LogItem result = hp.RunAction("SetResolution", "1280 x 720");
            Assert.Equal(LogSeverity.Information, result.Severity);
            Assert.Contains("1280 x 720", result.LogMessage);
            // InitialDisplaySettings keeps the mode recorded before the change, here a width of
            // 1920, not the new one.
            Assert.Equal(1920, hp.InitialDisplaySettings.dmPelsWidth);
            hp.RunAction("Initialize", null);
            Assert.Equal("1280 x 720", hp.CurrentResolution);

            // A mode the monitor does not list, text that cannot be parsed as a resolution, and a
            // monitor whose adapter enumerates no modes are each rejected.
            Assert.Equal(LogSeverity.Error, hp.RunAction("SetResolution", "800 x 601").Severity);
            Assert.Equal(LogSeverity.Error, hp.RunAction("SetResolution", "wide").Severity);
            Assert.Equal(LogSeverity.Error, items[1].RunAction("SetResolution", "1920 x 1080").Severity);
            // Rereading after the rejected calls shows none of them changed the mode.
            hp.RunAction("Initialize", null);
            Assert.Equal("1280 x 720", hp.CurrentResolution);
        }
        finally
        {
            hp.RunAction("SetResolution", "1920 x 1080");
        }
    }

    [Fact]
    public void HealthStatusLogsTheHealthcheckRecord()
    {
        // Trace output is captured in memory, and the listener is removed in finally so later
        // tests do not write into it.
        var log = new StringWriter();
        var listener = new TextWriterTraceListener(log);
        Trace.Listeners.Add(listener);
        try
        {
            items.ForEach(item => item.RunAction("HealthStatus", null));
            // Monitor 2 keeps its status but is given a Config Manager error code before its
            // second health check.
            items[1].RunAction("ParseAndFillFromDictionaryData", new Dictionary<string, string> { { "ConfigManagerErrorCode", "10" } });
            items[1].RunAction("HealthStatus", null);
        }
        finally
        {
            Trace.Listeners.Remove(listener);
        }
        // The four HealthStatus calls give records in call order: monitor 1, monitor 2, adapter,
        // then monitor 2 again.
        string[] records = log.ToString().Split('\n');
        string[] healthchecks = System.Array.FindAll(records, line => line.Contains(": healthcheck {"));
        Assert.Equal(4, healthchecks.Length);
        Assert.Contains("Information 716018", healthchecks[0]);
        // The device name is escaped twice here, once by the JSON record and once more by the C#
        // literal.
        Assert.Contains("\"DeviceName\":\"\\\\\\\\.\\\\DISPLAY1\"", healthchecks[0]);
        // Record 2 belongs to the adapter, which is reported as a warning with the description
        // text.
        Assert.Contains("Warning 616008", healthchecks[2]);
        Assert.Contains("\"ErrorDescription\":\"An issue is detected with your device.\"", healthchecks[2]);
        // Status OK with a Config Manager error is a warning.
        Assert.Contains("Warning 616008", healthchecks[3]);
        // The adapter's ResultItem message still reads Error even though its Trace record is a
        // warning.
        Assert.Contains("healthcheck result: Error", items[2].ResultItem.LogMessage);
    }

    [Fact]
    public void CheckVideoConfigurationNotifiesTheListeners()
    {
        LogItem heard = null;
        items[0].LogEventSender.Notify += (sender, e) => heard = e.Item;
        // The configuration check returns false in Data and also raises a Notify event naming the
        // check.
        Assert.Equal(false, items[0].RunAction("CheckVideoConfiguration", null).Data);
        Assert.Equal("Solution: Monitor Configuration Check", heard.LogMessage);
    }

    [Fact]
    public void DrawMonitorIDShowsTheNumber()
    {
        var heard = new List<LogItem>();
        // One signal is expected from each of the two items, whether it arrives as Notify or as
        // Warning, and the drawing runs asynchronously, hence the bounded wait.
        var done = new CountdownEvent(2);
        foreach (VideoItem item in new[] { items[0], items[2] })
        {
            // Monitor numbers come from FillScalarProperties, so it has to run before drawing.
            item.FillScalarProperties();
            item.LogEventSender.Notify += (sender, e) => { heard.Add(e.Item); done.Signal(); };
            item.LogEventSender.Warning += (sender, e) => { heard.Add(e.Item); done.Signal(); };
            item.RunAction("DrawMonitorIDNumberOnScreen", null);
        }
        Assert.True(done.Wait(30000));
        Assert.Contains(heard, item => item.Severity == LogSeverity.Information && item.LogMessage == @"Showed monitor number 1 on \\.\DISPLAY1");
        // The adapter has no number to show, so it answers with a warning.
        Assert.Contains(heard, item => item.Severity == LogSeverity.Warning);
    }

    [Fact]
    public void CheckForFWUpdateComparesWithTheCatalogue()
    {
        LogItem hp = items[0].RunAction("CheckForFWUpdate", null);
        Assert.Equal(LogSeverity.Information, hp.Severity);
        Assert.Contains("update is available", hp.LogMessage);
        Assert.Contains("level 1.2, newest 1.3", hp.LogMessage);
        Assert.Contains("up to date", items[1].RunAction("CheckForFWUpdate", null).LogMessage);
        // For the adapter there is no catalogue entry to compare, so it gets a warning.
        Assert.Equal(LogSeverity.Warning, items[2].RunAction("CheckForFWUpdate", null).Severity);
    }

    [Fact]
    public void FlashFWWritesAListedNewerLevel()
    {
        VideoItem hp = items[0];
        // The arguments are a path, a target level and a flag; level 9.9 is not listed, and the
        // adapter cannot be flashed at all.
        Assert.Equal(LogSeverity.Error, hp.RunAction("FlashFW", new[] { ".", "9.9", "false" }).Severity);
        Assert.Equal(LogSeverity.Error, items[2].RunAction("FlashFW", new[] { ".", "any", "false" }).Severity);

        // Passing "any" as the level picks the newest listed level, which here moves the monitor
        // from 1.2 to 1.3.
        LogItem flashed = hp.RunAction("FlashFW", new[] { ".", "any", "false" });
        Assert.Equal(LogSeverity.Information, flashed.Severity);
        Assert.Contains("to 1.3", flashed.LogMessage);
        Assert.Contains("up to date", hp.RunAction("CheckForFWUpdate", null).LogMessage);

        // Going back to the older 1.2 is only a warning without the flag; setting it to "true"
        // lets the downgrade go ahead, after which an update shows as available again.
        Assert.Equal(LogSeverity.Warning, hp.RunAction("FlashFW", new[] { ".", "1.2", "false" }).Severity);
        Assert.Equal(LogSeverity.Information, hp.RunAction("FlashFW", new[] { ".", "1.2", "true" }).Severity);
        Assert.Contains("update is available", hp.RunAction("CheckForFWUpdate", null).LogMessage);
    }
}
