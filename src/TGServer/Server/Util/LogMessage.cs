/*
 * Holds one log entry's tag, text and error flag; its time is stamped with the local DateTime.Now
 * when it is constructed.
 */
using System;

namespace TGServer.Server.Util
{
    //로그를 전달하기 위한 클래스
    public class LogMessage
    {
        public LogMessage()
        {
            date = DateTime.Now;

        }
        public string Id { get; set; }
        public string Message { get; set; }
        public bool isError { get; set; }
        public DateTime date { get; set; }

    }
}
