/*
 * Routes log lines to whatever handler is attached to the static NewLogMessageEvent, through one
 * lazily created shared instance. Each helper wraps its text in a LogMessage tagged as server,
 * debug or error before passing it on.
 */
using System;
using TGServer.Server.MyEventArgs;
using TGServer.Server.Util;

namespace TGServer.Server.Managers
{
    public class ManagerLogger
    {
        public ManagerLogger()
        {

        }

        public static bool IsDebugEnabled { get; set; }

        public static Action<LogMessageEventArgs> NewLogMessageEvent;
        private static ManagerLogger instance;

        public static ManagerLogger getInstance()
        {

            if (instance == null)
            {
                instance = new ManagerLogger();
            }

            return instance;
        }
        //로그를 추가하고 싶을 때
        public void AddLogMessage(LogMessage logMessage)
        {
            // With no handler attached, the message is dropped.
            if (NewLogMessageEvent != null)
            {
                NewLogMessageEvent(new LogMessageEventArgs(logMessage));
            }
        }
        //로그를 추가하고 싶을 때
        private void AddLogMessage(string id, string message)
        {
            AddLogMessage(new LogMessage { Id = id, Message = message });
        }

        public void AddLogServer(string message)
        {
            AddLogMessage(new LogMessage { Id = "[SERVER]", Message = message });
        }

        public void AddLogDebug(string message)
        {
            // Debug lines are built only while IsDebugEnabled is true; otherwise the call does
            // nothing.
            if (IsDebugEnabled)
            {
                AddLogMessage(new LogMessage { Id = "[DEBUG]", Message = message });
            }
        }
        public void AddLogError(string message)
        {
            // Of the tagging helpers, only this one sets isError.
            AddLogMessage(new LogMessage { Id = "[ERROR]", Message = message, isError = true });
        }

    }
}
