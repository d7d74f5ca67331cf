/// <summary>
/// TankClient3's connection state. In-game packets are handled from LOGIN_SUCCESS on, so the order matters.
/// </summary>
public enum ClientStat
{
	WAITING,
	CONNECTING,
	CONNECTED,
	LOGIN_SUCCESS,
	DISCONNECT_READY,
	DISCONNECTED
}
