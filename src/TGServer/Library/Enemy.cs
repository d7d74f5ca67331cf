using System;
using TGServer.Library.AI.Movement;
using TGServer.Server;

namespace TGServer.Library
{
	public class Enemy : Entity
	{
		public Enemy(int enemyId, Position position) : base(position)
		{
			EnemyId = enemyId;
			// The id is random in [0, 90000), so two enemies can get the same value.
			UniqueId = new Random().Next(0, 90000);
			// The movement is given this same Position object, so it updates the enemy's position
			// in place.
			BaseMovement = new RandomMovement(this.Position);
		}

		public Enemy()
		{
			this.Position = new Position();
		}

		public int EnemyId { get; set; }

		public int UniqueId { get; set; }

		public BaseMovement BaseMovement { get; set; }

		public override void Update(float gameTime, GameRoom room)
		{
			BaseMovement.Update(gameTime);
		}
	}
}
