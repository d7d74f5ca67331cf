/*
 * A player is an entity with a username and an internal hp value.
 */
namespace TGServer.Library
{
	public class Player : Entity
	{
		internal int hp;

		public Player(string username, Position position) : base(position)
		{
			Username = username;
		}

		public Player()
		{
			this.Position = new Position();
		}

		public string Username { get; set; }
	}
}
