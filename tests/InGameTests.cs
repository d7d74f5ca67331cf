/*
 * Drives a ClientScene from the main menu into an offline match run by the in-process server, then
 * checks the client's HUD and tanks against the server room. Play presses the play button and
 * waits until InMatch holds. Bots, Place and Blast change the room and its tanks inside
 * lock(Room), because the server runs alongside the test. Place then waits for the client to show
 * the change. Most checks poll with s.Until, since the client catches up only over several steps.
 * xUnit builds a new instance per test, so each test gets a fresh scene, which Dispose tears down,
 * and each test ends by asserting s.NoExceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lean.Localization;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TGDataCommon;
using TGServer;
using TGServer.Libary;
using TGServer.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game jobs through the menu's play button and the HUD, against the embedded server, then the rules they rest on.
/// </summary>
public class InGameTests : IDisposable
{
    /// <summary>
    /// A new test instance means a new scene, so no client state carries over between tests.
    /// </summary>
    readonly ClientScene s = new ClientScene();

    TankClient3 Game { get { return s.Game; } }
    /// <summary>
    /// Read fresh on each use, so it always gives whatever room the current server holds at that
    /// moment.
    /// </summary>
    static GameRoom Room { get { return ServerManager.currentServer.currentGameRoom; } }
    /// <summary>
    /// The server-side tank with my client tank's uid. Game.myTank is the client's view of it and
    /// lags behind changes made here.
    /// </summary>
    Tank Mine { get { return Room.GetTank(Game.myTank.uid); } }

    public void Dispose()
    {
        s.Dispose();
    }

    void Play()
    {
        // Asserting the loading popup right after the press shows that the button itself opened
        // it, before the match is awaited.
        s.Press("MainUI/Canvas/Main/PlayOfflineBtn");
        Assert.Same(s.Menu.popups[(int)BTPOPUP.LOADING], s.Menu.currentPopup);
        s.Until(InMatch, 10, "the match");
    }

    bool InMatch()
    {
        // Requires the very object stored for readyMyUID to be myTank, so the client must have
        // both spawned and bound its own tank.
        return Game.clientStat == ClientStat.LOGIN_SUCCESS && Game.Ingame.activeSelf && Game.GameStatePlayer.TryGetValue(Game.readyMyUID, out var t) && t == Game.myTank;
    }

    /// <summary>
    /// Waits for count bots, stops new ones coming, and holds them still and open to hits.
    /// </summary>
    List<Tank> Bots(int count)
    {
        // Counts under the room lock. At least count bots are awaited, and every bot found is
        // returned, so the list can be longer than count.
        s.Until(() => { lock (Room) return Room.tanks.Count(t => t != null && t.isBot) >= count; }, 15, count + " bots");
        List<Tank> bots;
        lock (Room)
        {
            // With BOT_ADD_COUNT at 0 no more bots join, so the list taken next stays complete.
            // The bots are changed in the same lock, so the server never acts on a half-changed
            // bot.
            ServerManager.currentServer.GameDataContainer.gameSetting.SetData("BOT_ADD_COUNT", 0);
            bots = Room.tanks.Where(t => t != null && t.isBot).ToList();
            foreach (Tank b in bots)
            {
                b.tree = null;
                b.lastMoveCommandTime = 0;
                b.invincibilityTime = 0;
                b.isInvincibility = false;
            }
        }
        Room.ReciveDataUpdated();
        return bots;
    }

    /// <summary>
    /// Puts a server tank at (x, y) facing +X, still and open to hits, and waits until the client shows it there.
    /// </summary>
    void Place(Tank t, float x, float y)
    {
        lock (Room)
        {
            // Angle 0 faces +X. Zero velocity and a zero target angle keep the tank from drifting
            // or turning away afterwards.
            t.tankbody.SetTransform(new FVector2(x, y), 0);
            t.tankbody.LinearVelocity = FVector2.Zero;
            t.curTargetAngle = 0;
            t.invincibilityTime = 0;
        }
        // Waits on the client's targetPosition, within 0.5 units, so later steps start from a
        // client that has caught up.
        s.Until(() => Game.GameStatePlayer.TryGetValue(t.uid, out var p) && Vector2.Distance(p.targetPosition, new Vector2(x, y)) < 0.5f, 5, "the tank placed");
    }

    /// <summary>
    /// An explosion of owner at target, as a bullet queues it.
    /// </summary>
    static void Blast(Tank owner, Tank target, float damage)
    {
        lock (Room)
        {
            // A blast of radius 2 centred on the target's current position. It carries the owner's
            // uid, so a kill counts for the owner; the tests use 10000 damage to destroy the
            // target outright.
            Room.fireList.Add(new ProjectileEvent { owner = owner, uid = owner.uid, createTime = Room.Now, radius = 2, damage = damage, pos = target.tankbody.Position });
        }
    }

    [Fact]
    public void PlayOffline_LoadsIntoMatchWithMyTankBotsAndHud()
    {
        Play();
        Assert.False(s.Menu.CanvasObject.activeSelf);
        Assert.True(Game.gameCam.activeSelf && Game.gameCanvas.activeSelf);
        Assert.NotSame(s.Menu.popups[(int)BTPOPUP.LOADING], s.Menu.currentPopup);
        // At least four entries means my tank plus three others, and the fourth rank row being
        // enabled shows the list has filled.
        s.Until(() => Game.GameStatePlayer.Count >= 4, 10, "bots on screen");
        s.Until(() => Game.TotalPlayerRankList[3].PlayerName.enabled, 5, "the top-rank list");

        Assert.Equal("Player", Game.myTank.NickName);
        Assert.Equal("1", Game.PlayerTankLevelText.text);
        s.Until(() => Game.myTank.curAmmo == 3, 5, "a full clip");
        Assert.True(Game.ammoClip.root.activeSelf);
        Assert.All(Game.ammoClip.ammo, a => Assert.True(a.activeSelf));
        Assert.Contains(Game.TotalPlayerRankList, r => r.PlayerName.text == "Player");
        s.NoExceptions();
    }

    [Fact]
    public void Drive_MouseOnMoveStickMovesMyTank()
    {
        Play();
        Place(Mine, 0, 0);
        // With my tank at (0, 0) facing +X, holding button 0 at this screen point must carry it
        // past x = 3 while y stays within 0.5 of 0.
        EngineHost.MousePosition = new Vector3(350, 200, 0);
        EngineHost.MouseButton(0, true);
        s.Until(() => Game.myTank.thisTransform.position.x > 3, 10, "my tank driven right");
        Assert.InRange(Game.myTank.targetPosition.y, -0.5f, 0.5f);
        s.NoExceptions();
    }

    [Fact]
    public void Fire_UsesAmmoHurtsBotShowsDamage_Reloads()
    {
        Play();
        Tank bot = Bots(1)[0];
        Place(Mine, 0, 0);
        // Six units straight ahead on +X, in my tank's line of fire, so the shot can reach the
        // bot.
        Place(bot, 6, 0);
        s.Until(() => Game.myTank.curAmmo == 3, 5, "a full clip");
        // Read from the server bot before firing, so the later assertion proves this shot lowered
        // it.
        float hp = bot.hp;

        s.Press("GameCanvas/Ingame/FireBtn");
        s.Until(() => Game.myTank.curAmmo == 2, 5, "a shot");
        Assert.Equal(2, Game.ammoClip.ammo.Count(a => a.activeSelf));
        // The expected damage text is base damage plus upgrade damage. For example, 10 and 2 give
        // "12".
        string damage = (Mine.curTankData.damage + Mine.GetUpgradeDMG()).ToString();
        s.Until(() => Game.damageTextRoot.GetComponentsInChildren<UIDamageText>().Any(d => d.damageText.text == damage), 5, "the damage text");
        Assert.True(bot.hp < hp);
        s.Until(() => Game.myTank.curAmmo == 3, 3, "the reload");
        s.NoExceptions();
    }

    [Fact]
    public void Fire_RefusedLastRound_ButtonComesBackWithTheNextRound()
    {
        Play();
        lock (Room)
        {
            // Keeps my tank alive while the test waits, since bots may attack it.
            Mine.invincibilityTime = 100;
        }
        s.Until(() => Game.myTank.curAmmo == 1, 5, "a round");
        s.Press("GameCanvas/Ingame/FireBtn");
        // One step is enough for the button to turn off. It must stay off until the clip shows 2.
        s.Step();
        Assert.False(Game.reloadBtn.interactable);
        s.Until(() => Game.myTank.curAmmo == 2, 5, "the next round");
        Assert.True(Game.reloadBtn.interactable);
        s.NoExceptions();
    }

    [Fact]
    public void Pause_StopsTheSingleGameServerUntilResumed()
    {
        Play();
        // Room.Now must not move across 300 ms of real time while paused, and must advance again
        // within the limit after resuming.
        EngineHost.Pause(true);
        double now;
        lock (Room)
        {
            now = Room.Now;
        }
        System.Threading.Thread.Sleep(300);
        Assert.Equal(now, Room.Now);
        EngineHost.Pause(false);
        s.Until(() => Room.Now > now, 2, "the room running again");
        s.NoExceptions();
    }

    [Fact]
    public void Die_ContinueWithGoldKeepsLevel_ThenResultCountsKills()
    {
        Play();
        List<Tank> bots = Bots(2);
        Place(Mine, 0, 0);
        Blast(Mine, bots[0], 10000);
        s.Until(() => Game.myTank.killcount == 1, 5, "the kill");
        // Coin is read before the continue, so the later check pins its cost at exactly 100.
        int level, coin = BTPlayerData.Intance.Coin;
        lock (Room)
        {
            // 1000 experience levels the tank up. The new level is read under the same lock and
            // must survive the continue.
            Mine.GetEXP(1000);
            level = Mine.curLEVEL;
        }
        s.Until(() => Game.myTank.curLEVEL == level, 5, "the level up");

        Blast(bots[1], Mine, 10000);
        s.Until(() => Game.PopupContinue.gameObject.activeSelf, 10, "the continue popup");
        // The gold icon on the yes button marks a continue paid in coins.
        Assert.True(Game.PopupContinue.transform.Find("root/center/continue_BG/yes_btn/gold_icon").gameObject.activeSelf);
        s.Press("GameCanvas/PopupContinue/root/center/continue_BG/yes_btn");
        s.Until(InMatch, 10, "the match again");
        Assert.Equal(level, Game.myTank.curLEVEL);
        Assert.Equal(coin - 100, BTPlayerData.Intance.Coin);

        // 50 is fewer than the 100 the first continue took. The next death then goes straight to
        // the result, without the continue popup.
        BTPlayerData.Intance.Coin = 50;
        Place(Mine, 0, 0);
        Blast(bots[1], Mine, 10000);
        s.Until(() => s.Menu.currentPopup == s.Menu.popups[(int)BTPOPUP.RESULT], 10, "the result");
        Assert.True(s.Menu.CanvasObject.activeSelf);
        Assert.False(Game.PopupContinue.gameObject.activeSelf);
        Assert.Equal("1", s.Menu.resultKill.text);
        // Reloading the saved player data shows the kill was written to storage, not only shown on
        // screen.
        BTPlayerData.Load();
        Assert.Equal(1, BTPlayerData.Intance.TotalKill);
        s.NoExceptions();
    }

    [Fact]
    public void Quit_EscapeOpensExitPopup_YesShowsResult()
    {
        Play();
        // Press and release fall in separate steps, so the game sees the key go down and then come
        // up on different frames.
        EngineHost.PressKey(KeyCode.Escape);
        s.Step();
        EngineHost.ReleaseKey(KeyCode.Escape);
        s.Step();
        Assert.True(Game.PopupExit.gameObject.activeSelf);
        s.Press("GameCanvas/PopupExit/root/center/yes_btn");
        s.Until(() => s.Menu.currentPopup == s.Menu.popups[(int)BTPOPUP.RESULT], 5, "the result");
        Assert.True(s.Menu.CanvasObject.activeSelf);
        Assert.False(Game.gameCanvas.activeSelf);
        s.NoExceptions();
    }

    [Fact]
    public void Quit_AfterContinueWithoutKill_ResultShowsLevel()
    {
        Play();
        Tank bot = Bots(1)[0];
        Place(Mine, 0, 0);
        Blast(bot, Mine, 10000);
        s.Until(() => Game.PopupContinue.gameObject.activeSelf, 10, "the continue popup");
        s.Press("GameCanvas/PopupContinue/root/center/continue_BG/yes_btn");
        s.Until(InMatch, 10, "the match again");
        EngineHost.PressKey(KeyCode.Escape);
        s.Step();
        EngineHost.ReleaseKey(KeyCode.Escape);
        s.Step();
        // Read before confirming the exit, because the result may be shown after the client tank
        // is gone.
        int level = Game.myTank.curLEVEL;
        s.Press("GameCanvas/PopupExit/root/center/yes_btn");
        s.Until(() => s.Menu.currentPopup == s.Menu.popups[(int)BTPOPUP.RESULT], 5, "the result");
        // A pickup may still level the tank up before the result.
        Assert.InRange(int.Parse(s.Menu.resultLevel.text), level, level + 1);
        s.NoExceptions();
    }

    [Fact]
    public void Notifications_ItemPickupAndBossNotice()
    {
        Play();
        Item box = null;
        // Polls under the lock for a random item not marked for destruction; the lambda stores the
        // match in box for use below.
        s.Until(() => { lock (Room) return (box = Room._itemManager.itemArray.FirstOrDefault(i => i != null && i.itemType == ItemType.RANDOM_ITEM && !i.willBeDestroy)) != null; }, 10, "a gift box");
        lock (Room)
        {
            // Moving my tank onto the box makes it pick the box up.
            Mine.tankbody.SetTransform(box.position, 0);
            Mine.tankbody.LinearVelocity = FVector2.Zero;
        }
        s.Until(() => UICommonNotification.AllNotifySmall.Count > 0, 5, "the item notice");
        string text = UICommonNotification.AllNotifySmall.Peek().LocText.ThisText.text;
        Assert.False(string.IsNullOrEmpty(text));
        // The notice must be the translation of some item's languageId, which ties it to a real
        // item rather than any text.
        Assert.Contains(Game.GameDataContainer.itemData, i => LeanLocalization.GetTranslationText(i.languageId) == text);
        // A newer notice that closes first leaves the older one queued.
        Game.ShowNotifyMessageSmall("short", Color.white, 0f, NotificationType.KEYISTEXT);
        // The zero-length notice closes and the count falls back to 1, with the item notice still
        // first in the queue.
        s.Until(() => UICommonNotification.AllNotifySmall.Count == 1, 3, "the short notice closed");
        Assert.Equal(text, UICommonNotification.AllNotifySmall.Peek().LocText.ThisText.text);

        lock (Room)
        {
            // A boss time of 0 brings the boss notice on at once; the test waits for its animator
            // to reach the "action" state.
            ServerManager.currentServer.GameDataContainer.gameSetting.SetData("BOSS_TIME", 0);
        }
        Room.ReciveDataUpdated();
        s.Until(() => Game.NoticeAnim.GetCurrentAnimatorStateInfo(0).IsName("action"), 5, "the boss notice");
        s.NoExceptions();
    }

    /// <summary>
    /// Two records of one tank as the server writes them: the first with negative angles, an item effect and
    /// the one-shot pickup flags, the second after NetWrite cleared them. My tank's pending inputs the server
    /// has answered are dropped.
    /// </summary>
    [Fact]
    public void TankRecord_ReadsWhatNetWriteWrites_FlagsOnce_PrunesAnsweredInput()
    {
        Play();
        Tank t = Mine;
        // Both records are written into one message from the server's NetServer and read back in
        // order.
        NetOutgoingMessage msg = ServerManager.currentServer.NetServer.CreateMessage();
        lock (Room)
        {
            Field(t, "itemeffectIdx", 5);
            // Flags 0, 2 and 6 are set, so three ItemEffect children are expected on the client
            // tank.
            bool[] flags = (bool[])typeof(Tank).GetField("itemEffect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t);
            flags[0] = flags[2] = flags[6] = true;
            Field(t, "isDash", true);
            t.tankbody.SetTransform(new FVector2(-12.5f, 7.25f), 0);
            t.curAngle = -MathHelper.Pi / 2;
            // -0.75π is written here; the client reads it back as a value in 44..46.
            t.curTargetAngle = -MathHelper.Pi * 0.75f;
            t.isInvincibility = true;
            t.curLEVEL = 3;
            // Half the maximum HP, which should show as a gauge fill near 0.5.
            t.hp = t.GetMaxHP() / 2;
            t.skinIdx = 2;
            t.flagidx = 118;
            t.curAccel = 0.5f;
            t.NetWrite(ref msg);
            Field(t, "itemeffectIdx", -1);
            // Second record: itemeffectIdx is now -1, and the pickup flags were already cleared by
            // the first NetWrite.
            t.NetWrite(ref msg);
        }
        // A NetBuffer over the message's bits, read from position 0.
        NetBuffer data = new NetBuffer { Data = msg.Data, LengthBits = msg.LengthBits };
        TankPlayer2 p = Game.SpawnPlayer(0);
        // Last answered sequence 5 with pending 4, 5 and 6: reading a record of my own tank must
        // drop 4 and 5, leaving only 6.
        Game.myTankLastInputSequence = 5;
        Game.myTankPendingInput.AddRange(new[] { 4ul, 5ul, 6ul }.Select(n => new NetInput { inputSequence = n }));

        p.NetRead(ref data, 0, true);
        // Each record takes 176 bits, so the second read must end at 352.
        Assert.Equal(176, data.Position);
        Assert.Equal((t.uid, 0, 2, 3, 118, 5), (p.uid, p.tankDataIdx, p.curSkin, p.curLEVEL, p.curFlag, p.itemEffectIdx));
        Assert.Equal(new Vector2(-12.5f, 7.25f), p.targetPosition);
        Assert.InRange(p.curTargetAngle, 44f, 46f);
        Assert.InRange(p.curAccel, 0.49f, 0.51f);
        Assert.InRange(p.hpGauge.fillAmount, 0.49f, 0.51f);
        Assert.True(p.isDash && p.isInvincibility && !p.isDead);
        Assert.Equal(new[] { 6ul }, Game.myTankPendingInput.Select(i => i.inputSequence));
        Func<int> effects = () => p.GetComponentsInChildren<Transform>().Count(c => c.name.StartsWith("ItemEffect"));
        Assert.Equal(3, effects());

        p.NetRead(ref data, 0, true);
        Assert.Equal(352, data.Position);
        Assert.Equal(-1, p.itemEffectIdx);
        // Still three effects: the cleared flags neither add effects nor remove the ones already
        // shown.
        Assert.Equal(3, effects());
        s.NoExceptions();
    }

    /// <summary>
    /// Sets a non-public instance field by name. A wrong name makes GetField return null, and the
    /// call then throws.
    /// </summary>
    static void Field(object o, string name, object value)
    {
        o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
    }
}
