// The start program: plays Unity's part. Sets up the engine stand-in, builds the menu and the in-game scene, runs the
// frame loop in real time, takes the player's touches as typed commands on stdin and shows the screen as text.
// Unity's log (Debug.Log) goes to Player.log in the data folder.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    /// <summary>
    /// Each Step advances a fixed 1/30 s, about 0.0333 s, regardless of how long the frame really
    /// took.
    /// </summary>
    const float FrameTime = 1f / 30f;
    const string Help = "commands: press NAME|PATH [N] | stick ANGLE | release | fire | boost | esc | pause | resume | wait SECONDS | show | help | quit";

    /// <summary>
    /// The reader thread enqueues and the main loop dequeues, which is why a concurrent queue is
    /// used.
    /// </summary>
    static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
    static TextWriter screenOut;
    static string lastScreen;
    /// <summary>
    /// Starting at -1 means that at time 0 the one-second throttle, 0 &gt;= -1 + 1, already lets
    /// the first screen print.
    /// </summary>
    static float lastShown = -1f;
    static float waitUntil;
    static bool quit;
    /// <summary>
    /// This flag keeps Escape down for exactly one Step before AfterFrame releases it.
    /// </summary>
    static bool releaseEscape;
    static bool commandShown = true; // false until the screen after the last command is printed
    static Vector2 stickAt;

    public static int Main(string[] args)
    {
        string data = Path.Combine("example", "data");
        string host = "127.0.0.1";
        int port = CLIENTSETTING.MASTERSERVER_PORT;
        // Arguments are read in pairs. "--master HOST:1234" is split at the last colon into "HOST"
        // and port 1234. A colon at position 0, a port that isn't a number, an unknown flag or a
        // trailing lone argument all print the usage and exit with 2.
        for (int i = 0; i < args.Length; i += 2)
        {
            if (i + 1 < args.Length && args[i] == "--data") data = args[i + 1];
            else if (i + 1 < args.Length && args[i] == "--master" && args[i + 1].LastIndexOf(':') is int c && c > 0
                && int.TryParse(args[i + 1].Substring(c + 1), out port)) host = args[i + 1].Substring(0, c);
            else
            {
                Console.Error.WriteLine("usage: Start [--data FOLDER] [--master HOST:PORT]");
                return 2;
            }
        }

        EngineHost.DataPath = Path.GetFullPath(data);
        Directory.CreateDirectory(EngineHost.DataPath);
        screenOut = Console.Out;
        // Console.Out is redirected so that Debug.Log output lands in Player.log. screenOut keeps
        // the real stdout for the screen and the prompts.
        Console.SetOut(TextWriter.Synchronized(new StreamWriter(Path.Combine(EngineHost.DataPath, "Player.log")) { AutoFlush = true }));

        // The menu is built before the in-game scene because TankClient3.Awake depends on it.
        MenuScene.Build();
        InGameScene.Build();
        CLIENTSETTING.MASTERSERVER_ADDR = host;
        CLIENTSETTING.MASTERSERVER_PORT = port;

        // The thread is a background thread, so a blocked ReadLine does not keep the process alive
        // after quit.
        new Thread(ReadCommands) { IsBackground = true }.Start();
        screenOut.WriteLine(Help);
        var clock = Stopwatch.StartNew();
        double next = 0;
        while (!quit)
        {
            EngineHost.Step(FrameTime);
            AfterFrame();
            // At most one command runs per frame, and none runs while a wait is pending.
            if (Time.unscaledTime >= waitUntil && commands.TryDequeue(out string line))
            {
                screenOut.WriteLine("> " + line);
                Execute(line);
                commandShown = false;
            }
            string screen = ScreenText.Build();
            // The screen is printed only when it changed, and only if a command just ran or at
            // least a second has passed since the last print. "show" clears lastScreen, which
            // forces a reprint.
            if (screen != lastScreen && (!commandShown || Time.unscaledTime >= lastShown + 1f))
            {
                screenOut.Write(screen);
                lastScreen = screen;
                lastShown = Time.unscaledTime;
                commandShown = true;
            }
            // A loop lagging by more than 0.25 s is pulled forward. For example, with next = 1.0
            // and 2.0 s elapsed, next becomes 1.75, so only about eight frames run without
            // sleeping before pacing resumes.
            next = Math.Max(next + FrameTime, clock.Elapsed.TotalSeconds - 0.25);
            int sleep = (int)((next - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0) Thread.Sleep(sleep);
        }
        EngineHost.Quit();
        Console.Out.Flush();
        return 0;
    }

    static void ReadCommands()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (line.Trim() != "") commands.Enqueue(line.Trim());
        }
        // At end of input a quit is queued, so the main loop stops.
        commands.Enqueue("quit");
    }

    static void Execute(string line)
    {
        // Blank lines never reach this point, so w[0] exists. A missing w[1] throws
        // IndexOutOfRangeException, which prints the help.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "press": Press(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
                case "stick": Stick(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "release": Release(); break;
                case "fire": Press("Ingame/FireBtn", 1); break;
                case "boost": Press("Ingame/BoosterBtn", 1); break;
                // Escape is held from this point until AfterFrame, which follows the next Step.
                case "esc": EngineHost.PressKey(KeyCode.Escape); releaseEscape = true; break;
                case "pause": EngineHost.Pause(true); break;
                case "resume": EngineHost.Pause(false); break;
                case "wait": waitUntil = Time.unscaledTime + float.Parse(w[1], CultureInfo.InvariantCulture); break;
                case "show": lastScreen = null; break;
                case "quit": quit = true; break;
                default: screenOut.WriteLine(Help); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            screenOut.WriteLine(Help);
        }
    }

    // A tap on the N-th active object whose path ends with target (objects in the open menu popup first), as
    // Unity's input module sends it: pointer down and up to the first object up the hierarchy that takes the
    // press (a down handler or a Selectable, else a click handler), then the click if that object takes clicks.
    static void Press(string target, int n)
    {
        GameObject popup = BTMainUI.Instance.currentPopup;
        // The leading "/" makes "FireBtn" match ".../FireBtn" but not ".../XFireBtn". OrderBy is
        // stable, so within each group the objects keep the order FindObjectsOfType returned.
        GameObject[] hits = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && ("/" + ScreenText.Path(t)).EndsWith("/" + target))
            .OrderBy(t => popup && popup.activeInHierarchy && ScreenText.Path(t).StartsWith(ScreenText.Path(popup.transform) + "/") ? 0 : 1)
            .Select(t => t.gameObject).ToArray();
        if (n < 1 || n > hits.Length)
        {
            screenOut.WriteLine("no " + target + (n > 1 ? " #" + n : "") + " on screen");
            return;
        }
        // The press target is the nearest ancestor, or the object itself, that has an enabled down
        // handler or active Selectable. Otherwise it is the nearest one with a click handler.
        GameObject press = Up<IPointerDownHandler>(hits[n - 1], true) ?? Up<IPointerClickHandler>(hits[n - 1], false);
        if (press == null)
        {
            screenOut.WriteLine(target + " takes no touch");
            return;
        }
        var data = new PointerEventData(EventSystem.current) { pointerPress = press };
        foreach (var h in Handlers<IPointerDownHandler>(press)) h.OnPointerDown(data);
        foreach (var h in Handlers<IPointerUpHandler>(press)) h.OnPointerUp(data);
        // The click is sent only when the click handler's owner found by walking up is the pressed
        // object itself.
        if (press == Up<IPointerClickHandler>(hits[n - 1], false))
        {
            foreach (var h in Handlers<IPointerClickHandler>(press)) h.OnPointerClick(data);
        }
    }

    static GameObject Up<T>(GameObject go, bool orSelectable)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            // && binds tighter than ||, so the Selectable test only counts when orSelectable is
            // true.
            if (Handlers<T>(t.gameObject).Length > 0 || orSelectable && t.GetComponent<UnityEngine.UI.Selectable>() is Behaviour b && b.isActiveAndEnabled) return t.gameObject;
        }
        return null;
    }

    static T[] Handlers<T>(GameObject go)
    {
        // Components that are not Behaviours always count, while Behaviours count only when active
        // and enabled.
        return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
    }

    // The move stick: a finger goes down at its centre, then moves to its rim at angle degrees (0 right, 90 up).
    static void Stick(float angle)
    {
        RectTransform stick = TankClient3.instance.JoystickTransform;
        float a = angle * Mathf.Deg2Rad;
        // With the joystick at (200, 200) and a width of 300, the radius is 150. For example,
        // angle 90 gives stickAt = (200, 350).
        stickAt = (Vector2)stick.position + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * (stick.sizeDelta.x * 0.5f);
        // A new finger goes down only when none is touching. Otherwise the existing finger is
        // moved toward the new stickAt by AfterFrame.
        if (Input.touchCount == 0)
        {
            EngineHost.Touches = new[] { new Touch { fingerId = 0, tapCount = 1, phase = TouchPhase.Began, position = stick.position } };
        }
    }

    static void Release()
    {
        if (Input.touchCount > 0)
        {
            Touch t = Input.touches[0];
            // The touch stays Ended for one Step, and AfterFrame then clears it.
            t.phase = TouchPhase.Ended;
            EngineHost.Touches = new[] { t };
        }
    }

    static void AfterFrame()
    {
        if (releaseEscape)
        {
            EngineHost.ReleaseKey(KeyCode.Escape);
            releaseEscape = false;
        }
        if (Input.touchCount > 0)
        {
            Touch t = Input.touches[0];
            if (t.phase == TouchPhase.Ended)
            {
                EngineHost.Touches = null;
                return;
            }
            // This runs after each Step. A Began touch at (200, 200) with stickAt (350, 200)
            // becomes Moved with delta (150, 0) on the next frame. After that it stays Stationary
            // with delta (0, 0) until stickAt changes.
            t.phase = t.position == stickAt ? TouchPhase.Stationary : TouchPhase.Moved;
            t.deltaPosition = stickAt - t.position;
            t.position = stickAt;
            EngineHost.Touches = new[] { t };
        }
    }
}
