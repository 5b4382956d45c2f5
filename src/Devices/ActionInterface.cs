/*
 * Runs a command on a device by name and returns a LogItem stamped with the local time, with the
 * command as its Component. GetDeviceProperties and ParseAndFillFromDictionaryData are called
 * directly on the given item; any other name comes back as an Error whose Data names the command.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Vision.Utils.Logging;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// Runs the actions that every device answers, by command name.
    /// </summary>
    public class ActionInterface
    {
        public LogItem RunAction(IDeviceItem inComingObj, string commandName, object inComingData)
        {
            var resultItem = new LogItem();
            resultItem.TimeStamp = DateTime.Now.ToString();
            // Known commands keep Normal whatever the device raises; an exception from the call
            // passes to the caller.
            resultItem.Severity = LogSeverity.Normal;
            resultItem.Component = commandName;
            switch (commandName)
            {
                case "GetDeviceProperties":
                    {
                        inComingObj.GetDeviceProperties();
                        break;
                    }
                case "ParseAndFillFromDictionaryData":
                    {
                        // The data must be an IDictionary<string, string>; any other type throws
                        // InvalidCastException here.
                        inComingObj.ParseAndFillFromDictionaryData((IDictionary<string, string>)inComingData);
                        resultItem.DataType = typeof(IDictionary<string, string>);
                        break;
                    }
                default:
                    {
                        resultItem.Severity = LogSeverity.Error;
                        resultItem.Data = "Unknown command: " + commandName;
                        break;
                    }
            }
            return resultItem;
        }
    }
}
