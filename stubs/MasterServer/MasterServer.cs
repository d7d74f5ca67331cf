// Stands in for the game's master server (the back end, not on these machines): on 127.0.0.1 it runs one game server
// with the project's own server code and answers MasterServerManager's UDP "LIST" with "127.0.0.1:port players".
// Options: --port N (the master, default CLIENTSETTING.MASTERSERVER_PORT), --game-port N (default 14242).
// Runs until Ctrl+C or the end of its input.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lidgren.Network;
using TGServer.Server;

public static class MasterServer
{
	static UdpClient udp;
	static Thread answering;

	public static void Main(string[] args)
	{
		int port = CLIENTSETTING.MASTERSERVER_PORT;
		int gamePort = 14242;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--port") {
				port = int.Parse(args[i + 1]);
			} else if (args[i] == "--game-port") {
				gamePort = int.Parse(args[i + 1]);
			}
		}
		Start(port, gamePort);
		Console.WriteLine("master server 127.0.0.1:" + port + ", game server 127.0.0.1:" + gamePort);
		ManualResetEventSlim stop = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
		new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
		stop.Wait();
		Stop();
	}

	/// <summary>
	/// Starts the game server on gamePort (ServerManager's, on the floor map) and answers on port.
	/// </summary>
	public static void Start(int port, int gamePort)
	{
		GameServer.singleServerPort = gamePort;
		ServerManager.ServerStart();
		udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
		answering = new Thread(Answer) { IsBackground = true };
		answering.Start();
	}

	static void Answer()
	{
		try {
			while (true) {
				IPEndPoint from = null;
				if (Encoding.ASCII.GetString(udp.Receive(ref from)) != "LIST") {
					continue;
				}
				NetServer net = ServerManager.currentServer.NetServer;
				byte[] answer = Encoding.UTF8.GetBytes("127.0.0.1:" + net.Port + " " + net.ConnectionsCount);
				udp.Send(answer, answer.Length, from);
			}
		} catch (SocketException) {
		} catch (ObjectDisposedException) {
		}
	}

	public static void Stop()
	{
		udp.Close();
		answering.Join();
		ServerManager.ServerStop();
	}
}
