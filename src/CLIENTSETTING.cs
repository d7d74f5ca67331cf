/// <summary>
/// Holds the client version, accepted server versions and the master server endpoint.
/// </summary>
public static class CLIENTSETTING
{
    public const int CLIENT_VER = 13; // 통합.

    public static readonly int[] ALLOW_SERVER_VER = new int[]
    {
        13,
    };

	//현 테스팅 서버
	public static string MASTERSERVER_ADDR = "master.gameserver.example";

	public static int MASTERSERVER_PORT = 45551;
}
