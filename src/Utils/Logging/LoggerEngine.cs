/*
 * Turns each logging call into one trace line and a returned LogItem. The debug and Normal
 * shortcuts all pass through Log with no data. Log builds the item with the engine's name as its
 * component and formats a line from it. It appends the data as JSON when there is any, writes the
 * line to System.Diagnostics.Trace and gives the item back to the caller.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace IXVEVO.Vision.Utils.Logging
{
    public interface ILogger
    {
        LogItem Dbg1(int returnCode, string message);
        LogItem Dbg2(int returnCode, string message);
        LogItem Dbg3(int returnCode, string message);
        LogItem Normal(int returnCode, string message, int percentComplete = 0);
        LogItem Log(LogSeverity severity, int returnCode, string message, object data, Type dataType, int percentComplete);
    }

    /// <summary>
    /// Writes each message as one line to System.Diagnostics.Trace and returns it as a LogItem.
    /// </summary>
    public class LoggerEngine : ILogger
    {
        private readonly string name;

        public LoggerEngine(string loggerName)
        {
            name = loggerName;
        }

        public LogItem Dbg1(int returnCode, string message)
        {
            return Log(LogSeverity.Debug1, returnCode, message, null, null, 0);
        }

        public LogItem Dbg2(int returnCode, string message)
        {
            return Log(LogSeverity.Debug2, returnCode, message, null, null, 0);
        }

        public LogItem Dbg3(int returnCode, string message)
        {
            return Log(LogSeverity.Debug3, returnCode, message, null, null, 0);
        }

        public LogItem Normal(int returnCode, string message, int percentComplete = 0)
        {
            return Log(LogSeverity.Normal, returnCode, message, null, null, percentComplete);
        }

        public LogItem Log(LogSeverity severity, int returnCode, string message, object data, Type dataType, int percentComplete)
        {
            var item = new LogItem(severity, returnCode, message, name, data, dataType, percentComplete);
            // Reuses the item's time stamp so the line and the item agree; severity Warning, code
            // 3, name "Video" and message "done" give "<stamp> Warning 3 Video: done".
            string line = string.Format("{0} {1} {2} {3}: {4}", item.TimeStamp, severity, returnCode, name, message);
            if (data != null)
            {
                // Under Json.NET's default settings, an object with a reference loop throws here,
                // before anything is written.
                line += " " + JsonConvert.SerializeObject(data);
            }
            Trace.WriteLine(line);
            return item;
        }
    }
}
