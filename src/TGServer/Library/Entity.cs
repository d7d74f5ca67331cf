/*
 * Base for game objects, holding a network uid, the peer connection and a Position; its update and
 * network-write hooks do nothing unless a subclass overrides them.
 */
using Lidgren.Network;
using TGServer.Server;

namespace TGServer.Library
{
	public class Entity
	{
		public Entity()
		{

		}

		public Entity(Position position)
		{
			this.Position = position;
		}

		public uint uid;
		public NetConnection peerConnection;

		public Position Position { get; set; }

		public virtual void Update(float gameTime, GameRoom room)
		{

		}

		public virtual void NetWrite(ref NetOutgoingMessage outmsg)
		{

		}

		public virtual void NetWrite_old(ref NetOutgoingMessage outmsg)
		{

		}

		public virtual void NetSetWrite(ref NetOutgoingMessage outmsg)
		{

		}
	}
}
