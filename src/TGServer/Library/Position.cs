/*
 * Stores a world coordinate pair, a screen coordinate pair and a visibility flag; the empty
 * constructor leaves every coordinate at zero and Visible false.
 */
namespace TGServer.Library
{
	public class Position
	{
		public Position(int xPosition, int yPosition, int screenXPosition, int screenYPosition, bool visible)
		{
			XPosition = xPosition;
			YPosition = yPosition;
			ScreenXPosition = screenXPosition;
			ScreenYPosition = screenYPosition;
			Visible = visible;
		}

		public Position()
		{

		}

		public int XPosition { get; set; }

		public int YPosition { get; set; }

		public int ScreenXPosition { get; set; }

		public int ScreenYPosition { get; set; }

		public bool Visible { get; set; }
	}
}
