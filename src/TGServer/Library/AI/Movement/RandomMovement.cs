/*
 * Moves a position one Speed step per Update in a random direction. A new direction is drawn
 * whenever the accumulated gameTime exceeds _frequency (200).
 */
using System;

namespace TGServer.Library.AI.Movement
{
    class RandomMovement : BaseMovement
    {
        private double _frequency;
        private double _count;
        private Direction _direction;
        private Random _rnd;

        public RandomMovement(Position position) : base(position)
        {
            _frequency = 200;
            _count = 0;
            _rnd = new Random();
            // Random.Next(0, 4) excludes 4, so any of the four Direction values is chosen.
            _direction = (Direction) _rnd.Next(0, 4);
            Speed = 1;
        }

        public override void Update(double gameTime)
        {
            _count += gameTime;

            // The counter resets to 0 rather than subtracting, so leftover time is dropped. With
            // gameTime 16 per update, the direction changes every 13 updates (208 > 200).
            if (_count > _frequency)
            {
                _direction = (Direction) _rnd.Next(0, 4);
                _count = 0;
            }

            switch (_direction)
            {
                case Direction.Left:
                    Position.XPosition -= Speed;
                    break;
                case Direction.Right:
                    Position.XPosition += Speed;
                    break;
                // Up lowers YPosition, so Y grows downward in this coordinate space.
                case Direction.Up:
                    Position.YPosition -= Speed;
                    break;
                case Direction.Down:
                    Position.YPosition += Speed;
                    break;
                // Reached only when _direction holds a value other than the four handled cases.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
