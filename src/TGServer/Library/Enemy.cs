/*
 * Enemies take a process-wide id from a static counter and pass each update to their movement
 * object, which starts as random movement from the given position.
 */
using System;
using TGServer.Library.AI.Movement;
using TGServer.Server;

namespace TGServer.Library
{
	public class Enemy : Entity
	{
		private static int lastUniqueId;

		public Enemy(int enemyId, Position position) : base(position)
		{
			EnemyId = enemyId;
			// Each enemy takes the next id, so no two enemies share one.
			UniqueId = System.Threading.Interlocked.Increment(ref lastUniqueId);
			BaseMovement = new RandomMovement(this.Position);
		}

		/// <summary>
		/// Sets no movement object, so one must be assigned before Update runs.
		/// </summary>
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
