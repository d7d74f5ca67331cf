using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The client as Unity starts it, for client tests: a fresh stand-in with its own data folder (deleted on Dispose),
/// the menu and in-game scene, frame stepping and button presses. Dispose quits the app, which stops the server.
/// </summary>
public sealed class ClientScene : IDisposable
{
    public const float DT = 1f / 30f;
    public readonly BTMainUI Menu;
    public readonly TankClient3 Game;

    /// <param name="seed">runs in the new data folder before the scene is built (e.g. to write saved player data)</param>
    public ClientScene(Action seed = null)
    {
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));
        EngineHost.Reset();
        Directory.CreateDirectory(EngineHost.DataPath);
        seed?.Invoke();
        Menu = MenuScene.Build();
        Game = InGameScene.Build();
        Step();
    }

    /// <summary>Frames of DT game time, without waiting.</summary>
    public void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++) EngineHost.Step(DT);
    }

    /// <summary>Frames of DT, each taking DT of real time, until test holds; fails after seconds.</summary>
    public void Until(Func<bool> test, double seconds = 10, string what = "condition")
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!test())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
            TimeSpan frame = clock.Elapsed;
            EngineHost.Step(DT);
            int left = (int)((frame.TotalSeconds + DT - clock.Elapsed.TotalSeconds) * 1000);
            if (left > 0) Thread.Sleep(left);
        }
    }

    /// <summary>Clicks the active object at path ("Root/child/..."): its enabled pointer-click handlers, as the EventSystem does.</summary>
    public void Press(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, path + " is not on screen");
        var data = new PointerEventData(EventSystem.current);
        foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
        {
            if (!(h is Behaviour b) || b.isActiveAndEnabled) h.OnPointerClick(data);
        }
    }

    public void NoExceptions()
    {
        Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
    }

    public void Dispose()
    {
        EngineHost.Quit();
        ServerManager.ServerStop();
        EngineHost.Reset();
        Directory.Delete(EngineHost.DataPath, true);
    }
}
