// Stand-in for Lidgren.Network's NetPeer, NetServer, NetClient and NetConnection: plain UDP datagrams,
// one background thread per peer, no retransmission. A message larger than one datagram is split into
// chunks of ChunkBytes and joined again on arrival.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
	public class NetPeer
	{
		const byte PConnect = 1, PAccept = 2, PDisconnect = 3, PPing = 4, PPong = 5, PData = 6;
		const int ChunkBytes = 60000, DataHeaderBytes = 9;
		static readonly Stopwatch clock = Stopwatch.StartNew();

		internal readonly object sync = new object();
		readonly Queue<NetIncomingMessage> inbox = new Queue<NetIncomingMessage>();
		readonly List<(SendOrPostCallback callback, SynchronizationContext context)> callbacks = new List<(SendOrPostCallback, SynchronizationContext)>();
		internal readonly Dictionary<IPEndPoint, NetConnection> connections = new Dictionary<IPEndPoint, NetConnection>();
		internal bool acceptsConnections;
		Socket socket;
		volatile bool running, notify;

		internal static double Now { get { return clock.Elapsed.TotalSeconds; } }

		public NetPeerConfiguration Configuration { get; private set; }
		/// <summary>The bound UDP port, known after Start.</summary>
		public int Port { get; private set; }

		public NetPeer(NetPeerConfiguration config)
		{
			Configuration = config;
		}

		/// <summary>The connected connections (a copy).</summary>
		public List<NetConnection> Connections
		{
			get { lock (sync) return connections.Values.Where(c => c.Status == NetConnectionStatus.Connected).ToList(); }
		}

		public int ConnectionsCount { get { return Connections.Count; } }

		public void Start()
		{
			if (running)
				return;
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.ReceiveBufferSize = 1 << 20;
			socket.Bind(new IPEndPoint(Configuration.LocalAddress, Configuration.Port));
			Port = ((IPEndPoint)socket.LocalEndPoint).Port;
			running = true;
			new Thread(Run) { IsBackground = true, Name = "Lidgren " + Configuration.AppIdentifier }.Start();
		}

		/// <summary>Disconnects every connection with the reason and closes the socket.</summary>
		public void Shutdown(string bye)
		{
			lock (sync)
			{
				if (!running)
					return;
				foreach (NetConnection c in connections.Values.ToList())
					Drop(c, bye, true);
				running = false;
				socket.Close();
			}
		}

		public NetConnection Connect(string host, int port)
		{
			return Connect(host, port, null);
		}

		public NetConnection Connect(string host, int port, NetOutgoingMessage hailMessage)
		{
			IPAddress ip;
			if (!IPAddress.TryParse(host, out ip))
				ip = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
			lock (sync)
			{
				NetConnection c = new NetConnection(this, new IPEndPoint(ip, port), NetConnectionStatus.InitiatedConnect);
				connections[c.RemoteEndPoint] = c;
				NetBuffer pk = Packet(PConnect);
				pk.Write(Configuration.AppIdentifier);
				pk.Write(hailMessage == null ? 0 : hailMessage.LengthBits);
				if (hailMessage != null)
					pk.Write(hailMessage);
				Send(c, pk);
				return c;
			}
		}

		public NetOutgoingMessage CreateMessage()
		{
			return new NetOutgoingMessage();
		}

		public NetIncomingMessage ReadMessage()
		{
			lock (inbox)
				return inbox.Count > 0 ? inbox.Dequeue() : null;
		}

		/// <summary>
		/// Lidgren returns the message to its pool for reuse; this stub ignores the call, so a
		/// recycled message stays readable.
		/// </summary>
		public void Recycle(NetIncomingMessage msg)
		{
		}

		/// <summary>The callback is posted to the SynchronizationContext current at registration, or, when there is none, called on the peer's thread.</summary>
		public virtual void RegisterReceivedCallback(SendOrPostCallback callback)
		{
			// With no current SynchronizationContext, this stub stores null and later runs the
			// callback on its own thread, where Lidgren throws.
			lock (sync)
				callbacks.Add((callback, SynchronizationContext.Current));
		}

		public virtual void UnregisterReceivedCallback(SendOrPostCallback callback)
		{
			lock (sync)
				callbacks.RemoveAll(e => e.callback == callback);
		}

		public NetSendResult SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method)
		{
			return SendMessage(msg, recipient, method, 0);
		}

		/// <summary>Delivered in send order per connection, whatever the method and channel.</summary>
		public NetSendResult SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method, int sequenceChannel)
		{
			lock (sync)
			{
				if (recipient == null || recipient.Status != NetConnectionStatus.Connected || !running)
					return NetSendResult.FailedNotConnected;
				// Lidgren honours the delivery method and channel and acknowledges and resends
				// reliable messages; here method and sequenceChannel are ignored and each chunk is
				// sent only once. A 150000-byte message gives count 3: chunks of 60000, 60000 and
				// 30000 bytes, each behind a 9-byte header.
				int bytes = msg.LengthBytes;
				int count = Math.Max(1, (bytes + ChunkBytes - 1) / ChunkBytes);
				for (int i = 0; i < count; i++)
				{
					NetBuffer pk = Packet(PData);
					pk.Write((uint)i, 16);
					pk.Write((uint)count, 16);
					pk.Write(msg.LengthBits);
					int len = Math.Min(ChunkBytes, bytes - i * ChunkBytes);
					if (len > 0)
						pk.Write(msg.Data, i * ChunkBytes, len);
					Send(recipient, pk);
				}
				return NetSendResult.Sent;
			}
		}

		public void SendMessage(NetOutgoingMessage msg, IList<NetConnection> recipients, NetDeliveryMethod method, int sequenceChannel)
		{
			foreach (NetConnection c in recipients)
				SendMessage(msg, c, method, sequenceChannel);
		}

		// ---- connection state (Drop, SetStatus and Enqueue run with sync held) ----

		internal void Approve(NetConnection c)
		{
			lock (sync)
			{
				if (c.Status != NetConnectionStatus.RespondedAwaitingApproval)
					return;
				Send(c, Packet(PAccept));
				SetStatus(c, NetConnectionStatus.Connected, string.Empty);
			}
		}

		internal void Disconnect(NetConnection c, string reason)
		{
			lock (sync)
				Drop(c, reason, true);
		}

		void Drop(NetConnection c, string reason, bool tellRemote)
		{
			if (c.Status == NetConnectionStatus.Disconnected)
				return;
			if (tellRemote)
			{
				NetBuffer pk = Packet(PDisconnect);
				pk.Write(reason);
				Send(c, pk);
			}
			connections.Remove(c.RemoteEndPoint);
			SetStatus(c, NetConnectionStatus.Disconnected, reason);
		}

		void SetStatus(NetConnection c, NetConnectionStatus status, string reason)
		{
			c.Status = status;
			NetIncomingMessage m = new NetIncomingMessage(NetIncomingMessageType.StatusChanged, c);
			m.Write((byte)status);
			m.Write(reason);
			Enqueue(m);
		}

		void Enqueue(NetIncomingMessage m)
		{
			if (!Configuration.IsMessageTypeEnabled(m.MessageType))
				return;
			lock (inbox)
				inbox.Enqueue(m);
			notify = true;
		}

		static NetBuffer Packet(byte kind)
		{
			NetBuffer pk = new NetBuffer();
			pk.Write(kind);
			return pk;
		}

		void Send(NetConnection c, NetBuffer pk)
		{
			if (!running)
				return;
			try
			{
				socket.SendTo(pk.Data, 0, pk.LengthBytes, SocketFlags.None, c.RemoteEndPoint);
			}
			catch (SocketException)
			{
			}
		}

		// ---- the peer's thread ----

		void Run()
		{
			byte[] buf = new byte[65536];
			EndPoint from = new IPEndPoint(IPAddress.Any, 0);
			while (running)
			{
				try
				{
					if (socket.Poll(5000, SelectMode.SelectRead))
					{
						while (socket.Available > 0)
						{
							int n = socket.ReceiveFrom(buf, ref from);
							IPEndPoint ep = (IPEndPoint)from;
							lock (sync)
								if (running)
									Receive(new IPEndPoint(ep.Address, ep.Port), buf, n);
						}
					}
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
				lock (sync)
					if (running)
						Heartbeat();
				FireCallbacks();
			}
			FireCallbacks();
		}

		void FireCallbacks()
		{
			if (!notify)
				return;
			notify = false;
			(SendOrPostCallback callback, SynchronizationContext context)[] list;
			lock (sync)
				list = callbacks.ToArray();
			foreach (var (callback, context) in list)
			{
				if (context != null)
					context.Post(callback, this);
				else
					callback(this);
			}
		}

		void Heartbeat()
		{
			double now = Now;
			foreach (NetConnection c in connections.Values.ToList())
			{
				// Lidgren resends the handshake while a connection is being made; here the single
				// PConnect sent by Connect is never repeated, so if that datagram is lost the
				// connection waits until this timeout drops it.
				if (now - c.lastHeard > Configuration.ConnectionTimeout)
					Drop(c, "Connection timed out", true);
				else if (c.Status == NetConnectionStatus.Connected && now - c.lastPing >= Configuration.PingInterval)
				{
					c.lastPing = now;
					Send(c, Packet(PPing));
				}
			}
		}

		void Receive(IPEndPoint ep, byte[] buf, int n)
		{
			NetBuffer pk = new NetBuffer { Data = buf, LengthBytes = n };
			byte kind = pk.ReadByte();
			NetConnection c;
			if (connections.TryGetValue(ep, out c))
				c.lastHeard = Now;
			switch (kind)
			{
				case PConnect:
					if (c != null)
					{
						if (c.Status == NetConnectionStatus.Connected)
							Send(c, Packet(PAccept));
						return;
					}
					if (!acceptsConnections || pk.ReadString() != Configuration.AppIdentifier || connections.Count >= Configuration.MaximumConnections)
						return;
					int bits = pk.ReadInt32();
					byte[] hail = pk.ReadBytes((bits + 7) >> 3);
					c = new NetConnection(this, ep, NetConnectionStatus.RespondedAwaitingApproval);
					c.RemoteHailMessage = Incoming(NetIncomingMessageType.Data, c, hail, bits);
					connections[ep] = c;
					if (Configuration.IsMessageTypeEnabled(NetIncomingMessageType.ConnectionApproval))
						Enqueue(Incoming(NetIncomingMessageType.ConnectionApproval, c, (byte[])hail.Clone(), bits));
					else
						Approve(c);
					break;
				case PAccept:
					if (c != null && c.Status == NetConnectionStatus.InitiatedConnect)
						SetStatus(c, NetConnectionStatus.Connected, string.Empty);
					break;
				case PDisconnect:
					if (c != null)
						Drop(c, pk.ReadString(), false);
					break;
				// Any datagram from a known endpoint refreshes lastHeard above. A PPong has no
				// case of its own, so unlike Lidgren no round-trip time is measured.
				case PPing:
					if (c != null)
						Send(c, Packet(PPong));
					break;
				case PData:
					if (c == null || c.Status != NetConnectionStatus.Connected)
						return;
					int index = (int)pk.ReadUInt32(16), count = (int)pk.ReadUInt32(16), total = pk.ReadInt32();
					if (index == 0)
					{
						c.pending = Incoming(NetIncomingMessageType.Data, c, new byte[(total + 7) >> 3], total);
						c.pendingNext = 0;
					}
					// Lidgren acknowledges and resends fragments and can join them out of order;
					// here a missing or out-of-order chunk discards the whole message, and the
					// later chunks of that message are ignored until a new index 0 arrives.
					if (c.pending == null || index != c.pendingNext)
					{
						c.pending = null;
						return;
					}
					Buffer.BlockCopy(buf, DataHeaderBytes, c.pending.Data, index * ChunkBytes, n - DataHeaderBytes);
					c.pendingNext++;
					if (index == count - 1)
					{
						Enqueue(c.pending);
						c.pending = null;
					}
					break;
			}
		}

		static NetIncomingMessage Incoming(NetIncomingMessageType type, NetConnection c, byte[] data, int bits)
		{
			NetIncomingMessage m = new NetIncomingMessage(type, c);
			m.Data = data;
			m.LengthBits = bits;
			return m;
		}
	}

	public class NetServer : NetPeer
	{
		public NetServer(NetPeerConfiguration config) : base(config)
		{
			acceptsConnections = true;
		}

		public void SendToAll(NetOutgoingMessage msg, NetConnection except, NetDeliveryMethod method, int sequenceChannel)
		{
			foreach (NetConnection c in Connections)
				if (c != except)
					SendMessage(msg, c, method, sequenceChannel);
		}
	}

	public class NetClient : NetPeer
	{
		public NetClient(NetPeerConfiguration config) : base(config)
		{
		}

		/// <summary>The connection made by Connect (connected or not yet), or null.</summary>
		public NetConnection ServerConnection
		{
			get { lock (sync) return connections.Values.FirstOrDefault(); }
		}

		public NetConnectionStatus ConnectionStatus
		{
			get { NetConnection c = ServerConnection; return c == null ? NetConnectionStatus.Disconnected : c.Status; }
		}

		public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
		{
			return SendMessage(msg, ServerConnection, method, 0);
		}

		public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
		{
			return SendMessage(msg, ServerConnection, method, sequenceChannel);
		}

		public void Disconnect(string byeMessage)
		{
			NetConnection c = ServerConnection;
			if (c != null)
				c.Disconnect(byeMessage);
		}
	}

	public class NetConnection
	{
		internal double lastHeard, lastPing;
		internal NetIncomingMessage pending;
		internal int pendingNext;

		public NetPeer Peer { get; private set; }
		public IPEndPoint RemoteEndPoint { get; private set; }
		public NetConnectionStatus Status { get; internal set; }
		/// <summary>The hail sent with Connect (on the server side).</summary>
		public NetIncomingMessage RemoteHailMessage { get; internal set; }
		public object Tag { get; set; }
		/// <summary>Always 0: both ends share one clock on loopback.</summary>
		public float RemoteTimeOffset { get { return 0f; } }

		internal NetConnection(NetPeer peer, IPEndPoint remote, NetConnectionStatus status)
		{
			Peer = peer;
			RemoteEndPoint = remote;
			Status = status;
			lastHeard = lastPing = NetPeer.Now;
		}

		public void Approve()
		{
			Peer.Approve(this);
		}

		public void Deny()
		{
			Deny(string.Empty);
		}

		public void Deny(string reason)
		{
			Peer.Disconnect(this, reason);
		}

		public void Disconnect(string byeMessage)
		{
			Peer.Disconnect(this, byeMessage);
		}

		public override string ToString()
		{
			return "[NetConnection to " + RemoteEndPoint + " " + Status + "]";
		}
	}
}
