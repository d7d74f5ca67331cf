/*
 * Steers an enemy position toward the nearest player. Whenever the accumulated gameTime exceeds
 * _frequency, it picks the closest player again; on the other updates it steps one Speed unit per
 * axis toward that player.
 */
using System.Collections.Generic;
using TGServer.Library.Utils;

namespace TGServer.Library.AI.Movement
{
    public class AttackMovement : BaseMovement
    {
        private readonly List<Player> _players;
        private Player _targetPlayer;
        private double _frequency;
        private double _counter;

        public AttackMovement(Position position, List<Player> players)
            : base(position)
        {
            _players = players;
            _frequency = 1000;
            // With no players _targetPlayer stays null and the enemy does not move.
            _counter = _frequency + 1; // Needs to run the first time around.
        }

        public override void Update(double gameTime)
        {
            _counter += gameTime;

            // The update that re-picks the target does not move. Example: with gameTime 16 per
            // update, the counter passes 1000 after 63 updates (1008), so a re-pick happens every
            // 63 updates.
            if (_counter > _frequency)
            {
                _counter = 0;
                // minDist starts at int.MaxValue, so any player at a finite distance is picked; on
                // a tie the earlier player in the list is kept.
                double minDist = int.MaxValue;
                foreach (var player in _players)
                {
                    var dist = GeneralFunctions.Distance(Position, player.Position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        _targetPlayer = player;
                    }
                }
            }
            else if (_targetPlayer != null)
            {
                // Each axis moves independently, so a diagonal step changes both X and Y by Speed.
                // An axis that is already equal does not move.
                if (_targetPlayer.Position.XPosition > Position.XPosition)
                    Position.XPosition += Speed;
                else if (_targetPlayer.Position.XPosition < Position.XPosition)
                    Position.XPosition -= Speed;

                if (_targetPlayer.Position.YPosition > Position.YPosition)
                    Position.YPosition += Speed;
                else if (_targetPlayer.Position.YPosition < Position.YPosition)
                    Position.YPosition -= Speed;
            }
        }

    }
}
