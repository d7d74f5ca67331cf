/*
 * Tops up a game room with bots: each time BOT_CHECK elapses, Update reads the room's entity
 * counts and adds at most BOT_ADD_COUNT bots. ReciveDataUpdated reloads both settings.
 */
using UnityEngine;

namespace TGServer
{
	public class BotManager : IDataUpdated{

		float BOT_CHECK;
		int BOT_ADD_COUNT;
		TGServer.Server.GameRoom currentRoom = null;

		double lastBotCheckTime = 0;

		public BotManager(TGServer.Server.GameRoom room)
		{
			currentRoom = room;
			lastBotCheckTime = currentRoom.Now;
			ReciveDataUpdated ();
		}

		public void Update(){
			if (lastBotCheckTime + BOT_CHECK <= currentRoom.Now) {
				lastBotCheckTime = currentRoom.Now;
				int count_takeup;
				int count_notused;
				int count_all;
				currentRoom.GetEntityCountAll (out count_takeup, out count_notused, out count_all);

				int count_total = count_all - count_takeup;

				// Example: all 20, takeup 5, notused 10 gives 20 - 5 - 10 = 5 bots, then clamped
				// to BOT_ADD_COUNT; zero or less adds none.
				int botadd = (count_total - count_notused);
			
				if (botadd > 0) {
					//set limit

					botadd = Mathf.Clamp (botadd, 0, BOT_ADD_COUNT);

					for (int i = 0; i < botadd; i++) {
						AddBotPlayer();
					}
				}
			}
		}

		public void AddBotPlayer(){
			currentRoom.AddBot ();
		}

		public void ReciveDataUpdated(){
			BOT_CHECK = currentRoom._server.GameDataContainer.gameSetting.GetData ("BOT_CHECK");
			BOT_ADD_COUNT = currentRoom._server.GameDataContainer.gameSetting.GetData ("BOT_ADD_COUNT");
		}
	}
}
