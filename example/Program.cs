/*
 * Enumerates every Win32_PnPEntity through WMI, keeps those whose PNPClass is Monitor or Display,
 * and wraps each in a VideoItem whose Notify, Warning and Error events all go to Heard. Each item
 * then runs every command-line argument in turn, with the data converted by ConvertData and the
 * result printed by Print. A CountdownEvent gains one count per DrawMonitorIDNumberOnScreen
 * command and loses one per DrawMonitorID message, so Main can wait for the identify windows
 * before it returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.Devices.Video;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;

/// <summary>
/// The caller's part: finds the display devices through WMI, builds a VideoItem for each and runs
/// the commands given on the command line (Name or Name=data) on each of them.
/// </summary>
public static class Program
{
    /// <summary>
    /// Starts at 1, so only Main's own final Signal can take it to zero when no identify command
    /// was given.
    /// </summary>
    private static readonly CountdownEvent identifyWindows = new CountdownEvent(1);

    public static void Main(string[] args)
    {
        // ConsoleTraceListener(true) writes trace output to standard error, apart from the results
        // on standard output.
        Trace.Listeners.Add(new ConsoleTraceListener(true));
        var items = new List<VideoItem>();
        foreach (ManagementObject device in new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity").Get())
        {
            string pnpClass = Convert.ToString(device["PNPClass"]);
            if (pnpClass != "Monitor" && pnpClass != "Display")
            {
                continue;
            }
            var deviceItem = new DeviceItem();
            deviceItem.ParseAndFillFromCIMData(new ItemProperties(device));
            var item = new VideoItem(deviceItem);
            // Subscribed before FillScalarProperties, so anything the item raises while filling
            // also reaches Heard.
            item.LogEventSender.Notify += Heard;
            item.LogEventSender.Warning += Heard;
            item.LogEventSender.Error += Heard;
            item.FillScalarProperties();
            items.Add(item);
        }
        foreach (VideoItem item in items)
        {
            Console.WriteLine("== {0} ({1})", item.DeviceID, item.DeviceName);
            foreach (string command in args)
            {
                string name = command.Split('=')[0];
                // Everything after the first '=' is the data: "X=a=b" gives name X and data "a=b";
                // with no '=' the data is null.
                string data = command.Contains("=") ? command.Substring(name.Length + 1) : null;
                if (name == "DrawMonitorIDNumberOnScreen")
                {
                    // One count per item and per identify command; the matching Signal comes from
                    // Heard.
                    identifyWindows.AddCount();
                }
                try
                {
                    // ConvertData runs inside the try, so a conversion that throws, such as
                    // FlashFW with no data, is printed as a failure just like an exception from
                    // RunAction.
                    Print("result", item.RunAction(name, ConvertData(name, data)));
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0} failed: {1}", name, e.Message);
                }
            }
        }
        // Each identify window ends with a DrawMonitorID message; wait for them before ending.
        identifyWindows.Signal();
        // Waits at most 30 seconds; Main then returns even if some windows never sent a
        // DrawMonitorID message.
        identifyWindows.Wait(TimeSpan.FromSeconds(30));
    }

    /// <summary>
    /// The command's data as the type that the command reads it as.
    /// </summary>
    private static object ConvertData(string name, string data)
    {
        // "FlashFW=1.2,true" gives {"1.2", "true"}; "a:1,b:2" for ParseAndFillFromDictionaryData
        // gives a→1 and b→2, where a pair without ':' or a repeated key throws; other commands get
        // the raw string or null.
        switch (name)
        {
            case "set_IsMonitor":
                return Convert.ToBoolean(data);
            case "FlashFW":
                return data.Split(',');
            case "set_ResolutionCollection":
                return data.Split(',').ToList();
            case "ParseAndFillFromDictionaryData":
                return data.Split(',').Select(pair => pair.Split(':')).ToDictionary(pair => pair[0], pair => pair[1]);
            default:
                return data;
        }
    }

    private static void Heard(object sender, LoggerEventArgs e)
    {
        Print("message", e.Item);
        if (e.Item.Component == "DrawMonitorID")
        {
            identifyWindows.Signal();
        }
    }

    private static void Print(string kind, LogItem item)
    {
        Console.WriteLine("{0}: {1} {2} {3} | {4} | {5}", kind, item.Severity, item.ReturnCode, item.Component, item.LogMessage, JsonConvert.SerializeObject(item.Data));
    }
}
