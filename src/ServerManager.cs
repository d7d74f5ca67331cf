/*
 * Runs one in-process game server through static lifecycle calls. ServerStart loads map JSON from
 * Resources, sets up the logger, and builds and initialises the server. ServerStop saves bot data
 * and shuts the server down, and ServerPause saves bot data before pausing. All three share the
 * static currentServer, so a second start is ignored and stop or pause do nothing when no server
 * exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TGServer.Server.Managers;
using UnityEngine;

public class ServerManager
{
    public static TGServer.Server.GameServer currentServer = null;
    private static ServerManager instance;
    public static string MapJson;
    private static int playcount;
    private static CancellationTokenSource _cancellationTokenSource;
    private static Task _task;

    public ServerManager()
    {
    }

    public static void ServerStart()
    {
        if (currentServer != null)
        {
            return;
        }

        TextAsset _json = Resources.Load<TextAsset>("map_Floor_01");
        // Counts each start that gets past the guard, including ones whose construction then
        // fails.
        playcount += 1;
        MapJson = _json.text;
        ManagerLogger.NewLogMessageEvent = null;

        ManagerLogger.IsDebugEnabled = false;

        // If the constructor throws, the exception is only logged, currentServer stays null and
        // the null-conditional Init call is skipped.
        try 
        {
            currentServer = new TGServer.Server.GameServer(ManagerLogger.getInstance(), null, null, 60, 200f, "single");
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }

        currentServer?.Init();
    }

    private static void DebugLog(TGServer.Server.MyEventArgs.LogMessageEventArgs e)
    {
    }

    public static void ServerStop()
    {
        if (currentServer != null)
        {
            currentServer.SaveBotData();
            if (currentServer != null)
            {
                currentServer.CancelRoom();
                currentServer.Shutdown("dead");
            }
        }

        // Cleared in every case so a later ServerStart can build a fresh server.
        currentServer = null;
    }
    
    public static void ServerPause(bool isPause)
    {
        if (currentServer != null)
        {
            if (isPause)
            {
                // Bot data is saved only when pausing, not on resume.
                currentServer.SaveBotData();
            }

            Debug.Log("Server Pause " + isPause);
            currentServer.SetPause(isPause);
        }
    }
}
