using System;

namespace IXVEVO.Vision.Utils.Logging
{
    public delegate void LoggerEventHandler(object sender, LoggerEventArgs e);

    /// <summary>
    /// Carries the LogItem of a raised log event.
    /// </summary>
    public class LoggerEventArgs : EventArgs
    {
        public LogItem Item { get; private set; }

        public LoggerEventArgs(LogItem item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// Raises log events to the listeners of a component.
    /// </summary>
    public class LoggerEventSvc
    {
        public event LoggerEventHandler Notify;
        public event LoggerEventHandler Error;
        public event LoggerEventHandler Warning;

        public void OnNotify(LoggerEventArgs e)
        {
            Notify?.Invoke(this, e);
        }

        public void OnError(LoggerEventArgs e)
        {
            Error?.Invoke(this, e);
        }

        public void OnWarning(LoggerEventArgs e)
        {
            Warning?.Invoke(this, e);
        }
    }
}
