/*
 * Wraps a LogMessage so log handlers can receive it as event data.
 */
using System;
using TGServer.Server.Util;

namespace TGServer.Server.MyEventArgs
{
    public class LogMessageEventArgs : EventArgs{
        public LogMessageEventArgs(LogMessage logMessage) {
            LogMessage = logMessage;
        }

        public LogMessage LogMessage { get; set; }
        
    }
}
