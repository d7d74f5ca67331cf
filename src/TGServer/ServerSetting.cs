/*
 * Holds the server version and a list of allowed client versions that contains only that same
 * number.
 */
namespace TGServer {
    public static class SERVERSETTING {
        public const int SERVER_VER = 13;
        public static readonly int[] ALLOW_CLIENT_VER = {SERVER_VER};
    }
}
