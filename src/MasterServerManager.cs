// Master server query, plain UDP: the client sends the ASCII datagram "LIST" to
// CLIENTSETTING.MASTERSERVER_ADDR:MASTERSERVER_PORT; the master answers with one UTF-8 datagram,
// one game server a line: "address:port players" (e.g. "127.0.0.1:14242 3"). The best server is
// the one with the fewest players. With no answer within ANSWER_TIMEOUT_MS there is none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class GameServerInfo
{
	public IPEndPoint[] hostInfo;
	public int playerCount;

	public override string ToString()
	{
		return hostInfo[0] + " (" + playerCount + ")";
	}
}

/// <summary>
/// Asks the master server for the game servers and keeps the best one; null means play offline.
/// </summary>
public class MasterServerManager : MonoBehaviour
{
	const int ANSWER_TIMEOUT_MS = 1000;

	public static MasterServerManager Instance;

	public GameServerInfo lastBestServer;
	List<GameServerInfo> serverList = new List<GameServerInfo>();

	void Awake()
	{
		Instance = this;
	}

	public void Init()
	{
		string host = CLIENTSETTING.MASTERSERVER_ADDR;
		int port = CLIENTSETTING.MASTERSERVER_PORT;
		Task.Run(() => Ask(host, port));
	}

	void Ask(string host, int port)
	{
		try {
			using (UdpClient udp = new UdpClient(AddressFamily.InterNetwork)) {
				udp.Client.ReceiveTimeout = ANSWER_TIMEOUT_MS;
				byte[] request = Encoding.ASCII.GetBytes("LIST");
				udp.Send(request, request.Length, host, port);
				IPEndPoint from = null;
				string answer = Encoding.UTF8.GetString(udp.Receive(ref from));
				List<GameServerInfo> list = new List<GameServerInfo>();
				foreach (string line in answer.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) {
					string[] parts = line.Split(' ');
					list.Add(new GameServerInfo { hostInfo = new[] { IPEndPoint.Parse(parts[0]) }, playerCount = int.Parse(parts[1]) });
				}
				lock (this) {
					serverList = list;
					lastBestServer = list.OrderBy(s => s.playerCount).FirstOrDefault();
				}
			}
		} catch (Exception e) {
			Debug.Log("master server: " + e.Message);
		}
	}

	public static List<GameServerInfo> GetServerList()
	{
		lock (Instance) {
			return new List<GameServerInfo>(Instance.serverList);
		}
	}

	/// <summary>
	/// Forgets the servers after a failed connection and asks the master server again.
	/// </summary>
	public static void ResetServerList()
	{
		lock (Instance) {
			Instance.serverList = new List<GameServerInfo>();
			Instance.lastBestServer = null;
		}
		Instance.Init();
	}
}
