/*
 * Runs the client's online path in three setups: against a MasterServer and game server started in
 * this process, against no server, and against a listed server that does not answer. It also
 * checks MasterServerManager's choice against a UDP reply sent by the test itself. The constructor
 * points CLIENTSETTING at the test master port. Dispose closes the scene, stops the master only if
 * this test started it, and restores both ports.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TGServer.Libary;
using TGServer.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// Online play through the master-server stand-in (run in this process), the offline fallback, and the choice of server.
/// </summary>
public class OnlineTests : IDisposable
{
	const int MASTER_PORT = 45561, GAME_PORT = 14252;
	/// <summary>
	/// Read when the test object is built, before any test changes them, so Dispose can put them
	/// back.
	/// </summary>
	readonly int singlePort = GameServer.singleServerPort, masterPort = CLIENTSETTING.MASTERSERVER_PORT;
	bool masterRunning;
	ClientScene s;

	public OnlineTests()
	{
		CLIENTSETTING.MASTERSERVER_PORT = MASTER_PORT;
	}

	public void Dispose()
	{
		s?.Dispose();
		if (masterRunning) {
			MasterServer.Stop();
		}
		GameServer.singleServerPort = singlePort;
		CLIENTSETTING.MASTERSERVER_PORT = masterPort;
	}

	[Fact]
	public void Online_ListedServerIsJoined_MyTankPollsAndFires()
	{
		MasterServer.Start(MASTER_PORT, GAME_PORT);
		masterRunning = true;
		// 301 players seen long ago: the next save keeps the newest 300 and a restart loads them.
		s = new ClientScene(() => {
			using (FileStream file = new FileStream(EngineHost.DataPath + "/ld", FileMode.Create)) {
				// 301 entries named old0 to old300, all with the same old update time, so any
				// player seen now counts as newer.
				new BinaryFormatter().Serialize(file, new SaveDataBotPlayerList { total = 301, botPlayerList = Enumerable.Range(0, 301).Select(i => new SaveDataBotPlayer { nickname = "old" + i, updatetime = new DateTime(2000, 1, 1) }).ToList() });
			}
		});
		TankClient3 tc = s.Game;
		s.Until(() => MasterServerManager.Instance.lastBestServer != null, 5, "the server list");
		Assert.Equal(GAME_PORT, MasterServerManager.Instance.lastBestServer.hostInfo[0].Port);

		tc.OnConnect();
		s.Until(() => tc.myTank != null, 10, "my tank");
		Assert.False(tc.isSingleGame);
		Assert.Equal(1, ServerManager.currentServer.NetServer.ConnectionsCount);

		// The spawn shield stops fire.
		s.Until(() => !tc.myTank.isInvincibility && tc.myTank.curAmmo > 0, 10, "ammo");
		int ammo = tc.myTank.curAmmo;
		EngineHost.PressKey(KeyCode.Space);
		s.Step();
		EngineHost.ReleaseKey(KeyCode.Space);
		s.Until(() => tc.myTank.curAmmo < ammo, 3, "the shot");

		// The 300 kept entries must include a name not starting with "old". That means a player
		// seen in this run displaced one of the old entries.
		s.Until(() => TankClient3.LoadSnapData() is var saved && saved.Count == 300 && saved.Keys.Any(n => !n.StartsWith("old")), 10, "the saved players");
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NoMasterOrNoNetwork_PlaysOffline(bool listedButNoNetwork)
	{
		s = new ClientScene();
		// With the network unreachable, a listed server is not enough, and the game starts single.
		if (listedButNoNetwork) {
			EngineHost.Reachability = NetworkReachability.NotReachable;
			MasterServerManager.Instance.lastBestServer = new GameServerInfo { hostInfo = new[] { new IPEndPoint(IPAddress.Loopback, GAME_PORT) } };
		}

		s.Game.OnConnect();
		Assert.True(s.Game.isSingleGame);
		s.Until(() => s.Game.myTank != null, 10, "my tank");
	}

	[Fact]
	public void ListedServerDown_TimesOutThenPlaysOffline()
	{
		s = new ClientScene();
		MasterServerManager.Instance.lastBestServer = new GameServerInfo { hostInfo = new[] { new IPEndPoint(IPAddress.Loopback, GAME_PORT) } };

		// The client first tries the dead server, so it is not single straight away. After that
		// attempt gives up it plays offline, and a tank appears within 15 seconds.
		s.Game.OnConnect();
		Assert.False(s.Game.isSingleGame);
		s.Until(() => s.Game.myTank != null, 15, "my tank");
		Assert.True(s.Game.isSingleGame);
		s.NoExceptions();
	}

	[Fact]
	public void MasterServerManager_BestIsFewestPlayers()
	{
		using UdpClient master = new UdpClient(new IPEndPoint(IPAddress.Loopback, MASTER_PORT));
		// The fake master answers one request only, so Init must send its query to MASTER_PORT.
		Task.Run(() => {
			IPEndPoint from = null;
			master.Receive(ref from);
			// Three servers with 5, 2 and 7 players. The one with 2, on port 14002, must be
			// chosen, and all three must stay in the list.
			byte[] answer = Encoding.UTF8.GetBytes("127.0.0.1:14001 5\n127.0.0.1:14002 2\n127.0.0.1:14003 7\n");
			master.Send(answer, answer.Length, from);
		});
		new GameObject("MasterServerManager").AddComponent<MasterServerManager>().Init();

		Assert.True(SpinWait.SpinUntil(() => MasterServerManager.Instance.lastBestServer != null, 3000));
		Assert.Equal(14002, MasterServerManager.Instance.lastBestServer.hostInfo[0].Port);
		Assert.Equal(3, MasterServerManager.GetServerList().Count);
	}
}
