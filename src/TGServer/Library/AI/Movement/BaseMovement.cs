/*
 * Base for enemy movement strategies: holds the Position that subclasses change in Update, and a
 * Speed step that starts at 1.
 */
using TGServer.Library.AI;

namespace TGServer.Library.AI.Movement
{
    public abstract class BaseMovement
    {
        protected int Speed;
        public Position Position { get; set; }

        protected BaseMovement(Position position)
        {
            Position = position;
            Speed = 1;
        }

        public abstract void Update(double gameTime);
    }
}
