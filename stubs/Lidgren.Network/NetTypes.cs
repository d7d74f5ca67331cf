// Stand-in for Lidgren.Network's enums, messages and NetPeerConfiguration.
using System.Net;

namespace Lidgren
{
	/// <summary>Only gives the bare namespace Lidgren a type, so "using Lidgren;" compiles.</summary>
	public static class LidgrenInfo
	{
		public const string Name = "Lidgren.Network stand-in";
	}
}

namespace Lidgren.Network
{
	[System.Flags]
	public enum NetIncomingMessageType
	{
		Error = 0,
		StatusChanged = 1 << 0,
		UnconnectedData = 1 << 1,
		ConnectionApproval = 1 << 2,
		Data = 1 << 3,
		Receipt = 1 << 4,
		DiscoveryRequest = 1 << 5,
		DiscoveryResponse = 1 << 6,
		VerboseDebugMessage = 1 << 7,
		DebugMessage = 1 << 8,
		WarningMessage = 1 << 9,
		ErrorMessage = 1 << 10,
		NatIntroductionSuccess = 1 << 11,
		ConnectionLatencyUpdated = 1 << 12,
	}

	/// <summary>
	/// Members number 0 to 5 in order here, unlike Lidgren, whose reliable delivery methods take
	/// higher values.
	/// </summary>
	public enum NetDeliveryMethod : byte
	{
		Unknown,
		Unreliable,
		UnreliableSequenced,
		ReliableUnordered,
		ReliableSequenced,
		ReliableOrdered,
	}

	public enum NetConnectionStatus : byte
	{
		None,
		InitiatedConnect,
		ReceivedInitiation,
		RespondedAwaitingApproval,
		RespondedConnect,
		Connected,
		Disconnecting,
		Disconnected,
	}

	public enum NetSendResult
	{
		FailedNotConnected,
		Sent,
		Queued,
		Dropped,
	}

	public sealed class NetOutgoingMessage : NetBuffer
	{
		internal NetOutgoingMessage() { }
	}

	public sealed class NetIncomingMessage : NetBuffer
	{
		public NetIncomingMessageType MessageType { get; internal set; }
		public NetConnection SenderConnection { get; internal set; }
		public IPEndPoint SenderEndPoint { get; internal set; }

		internal NetIncomingMessage(NetIncomingMessageType type, NetConnection sender)
		{
			MessageType = type;
			SenderConnection = sender;
			SenderEndPoint = sender?.RemoteEndPoint;
		}

		public override string ToString()
		{
			return "[NetIncomingMessage " + MessageType + " " + LengthBytes + " bytes]";
		}
	}

	public class NetPeerConfiguration
	{
		NetIncomingMessageType enabled = NetIncomingMessageType.StatusChanged | NetIncomingMessageType.Data
			| NetIncomingMessageType.UnconnectedData | NetIncomingMessageType.WarningMessage | NetIncomingMessageType.ErrorMessage;

		public string AppIdentifier { get; private set; }
		public int Port { get; set; }
		/// <summary>
		/// Defaults to loopback in this stub, unlike Lidgren, which listens on IPAddress.Any unless
		/// told otherwise.
		/// </summary>
		public IPAddress LocalAddress { get; set; } = IPAddress.Loopback;
		public int MaximumConnections { get; set; } = 32;
		/// <summary>Seconds between pings on a connection.</summary>
		public float PingInterval { get; set; } = 4f;
		/// <summary>Seconds of silence after which a connection is dropped.</summary>
		public float ConnectionTimeout { get; set; } = 25f;

		public NetPeerConfiguration(string appIdentifier)
		{
			AppIdentifier = appIdentifier;
		}

		public void EnableMessageType(NetIncomingMessageType type) { enabled |= type; }
		public void DisableMessageType(NetIncomingMessageType type) { enabled &= ~type; }
		public bool IsMessageTypeEnabled(NetIncomingMessageType type) { return (enabled & type) == type; }
	}
}
