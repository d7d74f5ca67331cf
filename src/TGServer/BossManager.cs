/*
 * Runs the boss cycle for one game room. Update is polled with room time: with no boss it spawns a
 * boss bot each time BOSS_TIME passes, and while a boss lives it broadcasts the boss position
 * about once per second. currentBoss is set only through OnBossCreate or OnBossDead, so a spawned
 * bot counts as the boss only once the room reports it. OnBossDead either hands the boss role to
 * the killer or announces that boss time has ended. ReciveDataUpdated reloads the timing settings
 * and the boss tank index.
 */
using UnityEngine;
using TGServer.Libary;
using Lidgren.Network;
using TGDataCommon;

namespace TGServer
{
	public class BossManager : IDataUpdated
	{
		double BOSS_TIME;
		double BOSS_CHANGE_TIME;
		int BOSS_TANK_DATA_IDX;


		public double lastBossDeadTime = 0; 
		public double lastBossCreateTime = 0;
		public double lastBossNotifyTime = 0; 

		TGServer.Server.GameRoom currentGameRoom = null;
		TGServer.Libary.Tank currentBoss = null;

		public BossManager(TGServer.Server.GameRoom room){
			currentGameRoom = room;
			// Starting the timer here means the first boss comes one full BOSS_TIME after the room
			// is made, not at once.
			lastBossCreateTime = currentGameRoom.Now;
			ReciveDataUpdated ();
		}

		public void ReciveDataUpdated(){
			// Each setting is scaled by 60, so a value of 5 becomes 300 in the units compared
			// against room time.
			BOSS_TIME = currentGameRoom._server.GameDataContainer.gameSetting.GetData ("BOSS_TIME") * 60d;
			BOSS_CHANGE_TIME = currentGameRoom._server.GameDataContainer.gameSetting.GetData ("BOSS_CHANGE_TIME") * 60d;
			BOSS_TANK_DATA_IDX = currentGameRoom._server.GameDataContainer.GetBossTankIDX ();
		}

		public void Update(){
			if (currentBoss == null) {
				// The timer is reset even when creation fails (full room or no boss tank), so
				// retries happen once per BOSS_TIME instead of every call.
				if (lastBossCreateTime + BOSS_TIME <= currentGameRoom.Now) {
					CreateBossBot ();
					lastBossCreateTime = currentGameRoom.Now;
				}
			} else {
				if (!currentBoss.willbedestroy && !currentBoss.isDead) {
					if (lastBossNotifyTime + 1 < currentGameRoom.Now) {
						lastBossNotifyTime = currentGameRoom.Now;

						NetOutgoingMessage msg = currentGameRoom._server.NetServer.CreateMessage ();
						msg.Write ((byte)TGServerCommon.ToClientPacketID.S_BOSSLOCATE);

						msg.Write (currentBoss.tankbody.Position.X);
						msg.Write (currentBoss.tankbody.Position.Y);

						// Each boss packet kind uses its own Lidgren sequence channel (23, 24,
						// 25), so ordering is kept only within one kind.
						currentGameRoom._server.NetServer.SendToAll (msg, null, NetDeliveryMethod.ReliableOrdered, 23);
					}
				} else {
					// A dead boss, or one marked for removal, is dropped and the wait for the next
					// boss restarts from now.
					currentBoss = null;
					lastBossCreateTime = currentGameRoom.Now;
				}
			}
		}

		public void CreateBossBot(){
			int idx = currentGameRoom.FindEmptyEntitySlot ();
			if (idx == -1) {
				currentGameRoom._logger.AddLogDebug ("FAILED TO CREATE BOSS (SERVER FULL)");
				return;
			}

			int bosstankIDX = BOSS_TANK_DATA_IDX;

			if (bosstankIDX > -1) {
				// Precondition: aiData must hold at least two entries; entry 1 drives the boss
				// bot.
				AIData aidata = currentGameRoom._server.GameDataContainer.aiData [1];
					currentGameRoom.AddNewPlayer ((uint)idx, bosstankIDX, 0, string.Empty, "BOSS",0, null, true, 1, aidata, false, null, 7);
			}
		}

		public void OnBossCreate(TGServer.Libary.Tank player){
			currentBoss = player;
			NetOutgoingMessage msg = currentGameRoom._server.NetServer.CreateMessage ();
			msg.Write ((byte)TGServerCommon.ToClientPacketID.S_BOSSTIME);
			currentGameRoom._server.NetServer.SendToAll (msg, null, NetDeliveryMethod.ReliableOrdered, 24);
		}

		public void OnBossDead(TGServer.Libary.Tank killerTank = null){
			
			// With a killer, that tank becomes the boss with boss tank data and body; without one,
			// clients are told boss time ended.
			currentBoss = killerTank;
			lastBossCreateTime = currentGameRoom.Now;

			if (killerTank != null) {
				currentBoss.isPlayerBoss = true;
				currentBoss.SetTankData (BOSS_TANK_DATA_IDX);
				currentBoss.SetBodyChange ();
			} else {
				NetOutgoingMessage msg = currentGameRoom._server.NetServer.CreateMessage ();
				msg.Write ((byte)TGServerCommon.ToClientPacketID.S_BOSSTIMEEND);
				currentGameRoom._server.NetServer.SendToAll (msg, null, NetDeliveryMethod.ReliableOrdered, 25);
			}
		}

		public void OnBossChange()
		{
			
		}
	}
}
