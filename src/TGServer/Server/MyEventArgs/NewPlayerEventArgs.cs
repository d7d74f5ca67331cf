/*
 * Event data that carries a single username string.
 */
using System;


namespace TGServer.Server.MyEventArgs
{
    public class NewPlayerEventArgs : EventArgs {
        public NewPlayerEventArgs (string username) {
            Username = username;
        }

        public string Username { get; set; }

    }
}
