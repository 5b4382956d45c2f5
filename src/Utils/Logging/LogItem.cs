/*
 * Defines the severity levels and the record of one logged message. The full constructor fills
 * every field, stamps the local time and stores the integer return code as text, so a return code
 * of 3 is kept as "3".
 */
using System;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// How serious a logged message is.
    /// </summary>
    public enum LogSeverity
    {
        Normal,
        Information,
        Warning,
        Error,
        Debug1,
        Debug2,
        Debug3
    }

    /// <summary>
    /// One logged message, also used as the result of an action.
    /// </summary>
    public class LogItem
    {
        public string TimeStamp { get; set; }
        public LogSeverity Severity { get; set; }
        public string ReturnCode { get; set; }
        public string LogMessage { get; set; }
        public string Component { get; set; }
        public object Data { get; set; }
        public Type DataType { get; set; }
        public int PercentComplete { get; set; }

        /// <summary>
        /// Leaves every field at its default, so TimeStamp and ReturnCode stay null until they are
        /// set.
        /// </summary>
        public LogItem()
        {
        }

        public LogItem(LogSeverity severity, int returnCode, string message, string component, object data, Type dataType, int percentComplete)
        {
            // Formatted with the current culture, so the stamp's text differs between machines
            // with other regional settings.
            TimeStamp = DateTime.Now.ToString();
            Severity = severity;
            ReturnCode = returnCode.ToString();
            LogMessage = message;
            Component = component;
            Data = data;
            DataType = dataType;
            PercentComplete = percentComplete;
        }
    }
}
