using System.Threading;
using Lidgren.Network;

/// <summary>
/// The game's NetClient. For the single-player game it keeps the receive callback in receiveCallback
/// instead of registering it, and TankClient3.LateUpdate calls it on the main thread every frame.
/// An online client's receiveCallback does nothing: its callback is registered.
/// </summary>
public class BTNetClient : NetClient
{
	public SendOrPostCallback receiveCallback = state => { };
	readonly bool isSingle;

	public BTNetClient(NetPeerConfiguration config, bool isSingle) : base(config)
	{
		this.isSingle = isSingle;
	}

	public override void RegisterReceivedCallback(SendOrPostCallback callback)
	{
		if (isSingle) {
			receiveCallback = callback;
		} else {
			base.RegisterReceivedCallback(callback);
		}
	}

	public override void UnregisterReceivedCallback(SendOrPostCallback callback)
	{
		if (isSingle) {
			receiveCallback = null;
		} else {
			base.UnregisterReceivedCallback(callback);
		}
	}
}
