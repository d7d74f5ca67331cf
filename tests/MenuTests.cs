/*
 * Drives the menu scene through ClientScene, one scene per test. Each test may seed a player save
 * before the scene starts, then presses buttons by their scene paths or calls menu entry methods,
 * and checks the popup stack, the widgets and BTPlayerData. The helpers build the save JSON, find
 * popups by their BTPOPUP index in Menu.popups, and click or tap components directly instead of
 * going through input. Some tests reload BTPlayerData from disk at the end to show that a change
 * was written and not only held in memory.
 */
using System;
using System.IO;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu jobs through the menu's buttons and entry methods, then the popup stack and the saved player data.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Path prefixes for the main screen and the popups. Each ends in a slash so a child name can
    /// be appended, as in Main + "INVENTORYBtn".
    /// </summary>
    const string Main = "MainUI/Canvas/Main/", Pop = "MainUI/Canvas/Popups/";

    /// <summary>
    /// Gives the date offset days from today as DateTime.ToBinary text, the form the saves use for
    /// lastDailyRewardDate: Day(0) is today and Day(-1) is yesterday.
    /// </summary>
    static string Day(int offset) { return DateTime.Today.AddDays(offset).ToBinary().ToString(); }

    /// <summary>A saved player (JSON, ' for "), the daily reward claimed today unless props say otherwise.</summary>
    static ClientScene Saved(string fields, string props = null)
    {
        // With props null, the only property is lastDailyRewardDate set to today, so the save
        // reads as having claimed today's reward. Passing props replaces the whole list, so a
        // caller that still wants that date must write it again, as RankListClaimsAReachedReward
        // does.
        string json = "{" + fields + ",'properties':[" + (props ?? "{'key':'lastDailyRewardDate','stringValue':'" + Day(0) + "'}") + "]}";
        // Quotes are swapped only after everything is joined, so no field value may hold a quote
        // of its own.
        return Seeded(json.Replace('\'', '"'));
    }

    static ClientScene Seeded(string json)
    {
        // The file write is handed to ClientScene as a callback rather than done here. The file is
        // persistentDataPath/playerdata.json, the same file the reload test reads back after the
        // game has saved.
        return new ClientScene(() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "playerdata.json"), json));
    }

    /// <summary>Inventory fields: tanks "uid:tankID:level", the first one selected.</summary>
    static string Tanks(int coin, params string[] tanks)
    {
        // Each spec "uid:tankID:level" becomes a row of three parts, so "9:tank_02:3" gives uid 9,
        // tankID tank_02 and level 3.
        string[][] rows = Array.ConvertAll(tanks, t => t.Split(':'));
        // The first tank is the selected one. lastUid is the largest uid compared as an integer,
        // so for "1", "9" and "10" it is 10, where a string comparison would give "9". tankLevel
        // is written unquoted, as a number. An empty tanks list fails at rows[0].
        return "'coin':" + coin + ",'currentSelectedTank':'" + rows[0][0] + "','lastUid':" + rows.Max(r => int.Parse(r[0])) + ",'inventory':["
            + string.Join(",", rows.Select(r => "{'uid':'" + r[0] + "','tankID':'" + r[1] + "','tankLevel':" + r[2] + "}")) + "]";
    }

    /// <summary>
    /// The BTPOPUP value cast to int is used as the index, so the enum order must match the order
    /// of Menu.popups.
    /// </summary>
    static T Popup<T>(ClientScene s, BTPOPUP p) { return s.Menu.popups[(int)p].GetComponent<T>(); }

    /// <summary>
    /// Assert.Same checks that the top of the popup stack is that exact GameObject, not just one
    /// like it.
    /// </summary>
    static void Current(ClientScene s, BTPOPUP p) { Assert.Same(s.Menu.popups[(int)p], s.Menu.currentPopup); }

    /// <summary>
    /// Calls the Button's click handler directly rather than raycasting, so the component must sit
    /// on an object that has a Button.
    /// </summary>
    static void Click(Component c) { c.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current)); }

    /// <summary>Taps a reveal popup once its animation has ended.</summary>
    static void Tap(ClientScene s, BTPOPUP p)
    {
        // Steps 40 frames so the reveal animation has ended. Every pointer-down handler on the
        // popup then gets the same event.
        s.Step(40);
        foreach (IPointerDownHandler h in s.Menu.popups[(int)p].GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData(EventSystem.current));
    }

    static string Rows(BTInventory inv)
    {
        // Reads the uids of the inventory rows in child order, joined by commas, for example
        // "10,9,1".
        return string.Join(",", inv.contentRoot.Cast<Transform>().Select(t => t.GetComponent<BTInventoryItem>().curdata.uid));
    }

    [Fact]
    public void InventorySelectsATankAndSortsTheRows()
    {
        // Three tanks: uid 1 at level 1 (selected), uid 9 at level 3 and uid 10 at level 2.
        using var s = Saved(Tanks(0, "1:tank_01:1", "9:tank_02:3", "10:tank_03:2"));
        s.Press(Main + "INVENTORYBtn");
        var inv = Popup<BTInventory>(s, BTPOPUP.INVENTORY);
        Assert.EndsWith("Striker", inv.tankName.text);
        // The rows open in newest-uid-first order, 10, 9, 1, before any sort button is pressed.
        Assert.Equal("10,9,1", Rows(inv));

        // Selecting uid 9 (tank_02, level 3) must update the name, the level text, the three lit
        // level pips and the main screen's preview sprite. It must also clear the highlight on uid
        // 1's row.
        Click(inv.listData.Find(r => r.curdata.uid == "9"));
        Assert.EndsWith("Guardian", inv.tankName.text);
        Assert.Equal("Level 3", inv.tankDesc.text);
        Assert.Equal(3, inv.level_fg.Count(i => i.enabled));
        Assert.Equal("tank_02", s.Menu.tankPreview.sprite.name);
        Assert.False(inv.listData.Find(r => r.curdata.uid == "1").stateBG.activeSelf);

        // Sort1 orders by level, highest first: 9 (3), 10 (2), 1 (1).
        s.Press(Pop + "INVENTORY/Sort1Btn");
        Assert.Equal("9,10,1", Rows(inv));
        Assert.True(inv.sortModeLevel.activeSelf);
        // Sort2 and Sort3 must give 1,9,10 and 1,10,9 for this data set.
        s.Press(Pop + "INVENTORY/Sort2Btn");
        Assert.Equal("1,9,10", Rows(inv));
        s.Press(Pop + "INVENTORY/Sort3Btn");
        Assert.Equal("1,10,9", Rows(inv));
        s.NoExceptions();

        BTPlayerData.Load();
        Assert.Equal("9", BTPlayerData.Intance.currentSelectedTank);
    }

    [Fact]
    public void GachaDrawsATankForCoinOrAsksForMore()
    {
        // Starts with 600 coin. The draw leaves 100, which is too little for the second draw later
        // in the test.
        using var s = Saved(Tanks(600, "1:tank_01:1"));
        s.Press(Main + "INVENTORYBtn");
        s.Press(Pop + "INVENTORY/GachaBtn");
        s.Step();
        var inv = Popup<BTInventory>(s, BTPOPUP.INVENTORY);
        // The drawn tank takes uid 2, one past lastUid 1.
        BTInventoryData drawn = BTPlayerData.Intance.GetByTankUID("2");
        Assert.Equal(100, BTPlayerData.Intance.Coin);
        Assert.Equal("100", s.Menu.coinText.text);
        // The new tank goes to the top of the list and its row is marked as new.
        Assert.Equal("2,1", Rows(inv));
        Assert.True(inv.listData[0].newText.activeSelf);
        // The reveal popup sits over the inventory, which stays hidden until the reveal is tapped
        // away.
        Current(s, BTPOPUP.GETGACHA);
        Assert.False(inv.gameObject.activeSelf);
        Assert.EndsWith(s.Menu.gamedata.GetTankRecord(drawn.tankID).displayName, Popup<BTGachaPopup>(s, BTPOPUP.GETGACHA).tankName.text);

        Tap(s, BTPOPUP.GETGACHA);
        Current(s, BTPOPUP.INVENTORY);
        // With 100 coin the draw opens NOTENOUGH and leaves the coin and the two tanks as they
        // were.
        s.Press(Pop + "INVENTORY/GachaBtn");
        Current(s, BTPOPUP.NOTENOUGH);
        Assert.Equal(100, BTPlayerData.Intance.Coin);
        Assert.Equal(2, BTPlayerData.Intance.inventory.Count);
        s.NoExceptions();
    }

    [Fact]
    public void MergeLevelsUpTheSelectedTankAndUsesUpTheOther()
    {
        // Tanks 1 and 2 are both level 2 and tank 3 is level 1. Tank 1 is selected.
        using var s = Saved(Tanks(0, "1:tank_01:2", "2:tank_02:2", "3:tank_03:1"));
        s.Press(Main + "INVENTORYBtn");
        s.Press(Pop + "INVENTORY/UpgradeBtn");
        var merge = Popup<BTInventory>(s, BTPOPUP.MERGE);
        Current(s, BTPOPUP.MERGE);
        // Only tank 2 is offered. Neither the selected tank 1 nor the level-1 tank 3 appears.
        Assert.Equal("2", Rows(merge));

        // Merging raises tank 1 from level 2 to 3 and removes tank 2. The inventory becomes 3,1
        // and the upgrade reveal shows three stars.
        Click(merge.listData[0]);
        s.Step();
        Assert.Equal(3, BTPlayerData.Intance.GetByTankUID("1").tankLevel);
        Assert.Null(BTPlayerData.Intance.GetByTankUID("2"));
        Assert.Equal("3,1", Rows(Popup<BTInventory>(s, BTPOPUP.INVENTORY)));
        Current(s, BTPOPUP.GETUPGRADE);
        Assert.Equal(3, Popup<BTUpgradePopup>(s, BTPOPUP.GETUPGRADE).star.Count(i => i.star_icon.enabled));
        Tap(s, BTPOPUP.GETUPGRADE);
        Current(s, BTPOPUP.INVENTORY);
        s.NoExceptions();
    }

    [Fact]
    public void DailyRewardGivesTodaysDrawOrGold()
    {
        // With no save, a new player starts and the daily popup opens at once on day 1.
        using (var s = new ClientScene())
        {
            Current(s, BTPOPUP.DAILY);
            BTDailyRewardItem[] days = Popup<BTDailyReward>(s, BTPOPUP.DAILY).rewardItem;
            Assert.Equal("<color=yellow>Today</color>", days[0].txtDay.text);
            Assert.Equal("Day 2", days[1].txtDay.text);
            // Only today's entry shows its get button.
            Assert.False(days[1].btnGet.gameObject.activeSelf);
            s.Press(Pop + "DAILY/Day1/GetBtn");
            Current(s, BTPOPUP.GETGACHA);
            // Day 1 gives a tank draw, so the inventory grows from the one starting tank to two,
            // and dailyRewardTime records one claim.
            Assert.Equal(2, BTPlayerData.Intance.inventory.Count);
            Assert.Equal(1, BTPlayerData.Intance.GetProperty("dailyRewardTime").intValue);
            s.NoExceptions();
        }
        // Day 1 was claimed yesterday, so today is day 2. That reward is gold: 300 coin, and no
        // popup stays open.
        using (var s = Saved(Tanks(0, "1:tank_01:1"), "{'key':'dailyRewardTime','intValue':1},{'key':'lastDailyRewardDate','stringValue':'" + Day(-1) + "'}"))
        {
            s.Press(Pop + "DAILY/Day2/GetBtn");
            Assert.Null(s.Menu.currentPopup);
            Assert.Equal(300, BTPlayerData.Intance.Coin);
            s.NoExceptions();
        }
    }

    [Fact]
    public void ThreeDayMissionCountsKillsAndGivesALevel5Tank()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        Mission3Day mission = Mission3Day.Instance;
        // 12 kills on the first mission day count as only 10. debugStartDay is called between
        // batches so each batch of 20 lands on its own day. The total reaches 45, and the third
        // day's entry reads 20/20.
        s.Menu.ResultUpdate(12, 4);
        Assert.Equal(10, mission.GetKill());
        mission.debugStartDay();
        s.Menu.ResultUpdate(20, 4);
        mission.debugStartDay();
        s.Menu.ResultUpdate(20, 4);
        Assert.Equal(45, mission.GetKill());

        s.Press(Main + "MISSION3DAYBtn");
        var popup = Popup<BTMission3Day>(s, BTPOPUP.MISSION3DAY);
        Assert.Equal("20/20", popup.textMissionCount[2].text);
        // Claiming gives a level-5 tank as uid 2 and resets the mission kill count to 0.
        s.Press(Pop + "MISSION3DAY/GetBtn");
        Current(s, BTPOPUP.GETGACHA);
        Assert.Equal(5, BTPlayerData.Intance.GetByTankUID("2").tankLevel);
        Assert.Equal(0, mission.GetKill());
        s.NoExceptions();
    }

    [Fact]
    public void ResultCrossingARankOpensTheRankUpThenTheRankList()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        // 4 kills stay in the first rank, so no popup opens. One more kill makes 5, which crosses
        // into the second rank.
        s.Menu.ResultUpdate(4, 3);
        s.Step();
        Assert.Null(s.Menu.currentPopup);
        s.Menu.ResultUpdate(1, 3);
        s.Step();
        Current(s, BTPOPUP.RANKUP);
        Assert.True(s.Menu.rankIconNew.activeSelf);
        var up = Popup<BTRankUp>(s, BTPOPUP.RANKUP);
        // The rank-up shows the old and new rank icons, rank_01 to rank_02.
        Assert.Equal(("rank_01", "rank_02"), (up.rankicon1.sprite.name, up.rankicon2.sprite.name));

        // OK opens the rank list, which shows the 5 kills and clears the new-rank mark on the main
        // screen.
        s.Press(Pop + "RANKUP/OkBtn");
        s.Step();
        Current(s, BTPOPUP.RANK_POPUP);
        Assert.Equal("Total kills: 5", Popup<BTRankRewardPopup>(s, BTPOPUP.RANK_POPUP).totalKill.text);
        Assert.False(s.Menu.rankIconNew.activeSelf);
        s.NoExceptions();
    }

    [Fact]
    public void RankListClaimsAReachedReward()
    {
        // 30 kills at rank 3, with RANK1 already marked claimed. The props list also carries
        // today's daily date, so the daily popup stays shut.
        using var s = Saved("'TotalKill':30,'currentRank':3," + Tanks(0, "1:tank_01:1"),
            "{'key':'RANK1','intValue':1},{'key':'lastDailyRewardDate','stringValue':'" + Day(0) + "'}");
        s.Press(Main + "RANK_POPUPBtn");
        s.Step(2);
        var list = Popup<BTRankRewardPopup>(s, BTPOPUP.RANK_POPUP);
        // Rows are found by dataIndex. Single fails if that row is not among the built children,
        // or if it appears twice.
        Func<int, BTRankRewardItem> row = i => list.scroller.GetComponentsInChildren<BTRankRewardItem>().Single(r => r.dataIndex == i);
        // Row 0 reads complete because RANK1 is claimed, row 3 can be claimed, and row 4 is not
        // reached yet.
        Assert.True(row(0).completeText.enabled);
        Assert.True(row(3).getReward.gameObject.activeSelf);
        Assert.False(row(4).getReward.gameObject.activeSelf);

        // Claiming row 3 offers a level-2 tank, which arrives as uid 2. After the reveal the list
        // returns and row 3 reads complete.
        Click(row(3).getReward);
        Current(s, BTPOPUP.RANK_REWARD);
        Assert.Equal("LV.2", list.rewardValue.text);
        s.Press(Pop + "RANK_REWARD/GetBtn");
        Current(s, BTPOPUP.GETGACHA);
        Assert.Equal(2, BTPlayerData.Intance.GetByTankUID("2").tankLevel);
        Tap(s, BTPOPUP.GETGACHA);
        s.Step();
        Current(s, BTPOPUP.RANK_POPUP);
        Assert.True(row(3).completeText.enabled);
        s.NoExceptions();
    }

    [Fact]
    public void GiftPopupGrantsTheGiftedGold()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        // A pending gift of 250 gold is queued before the popup opens. Claiming it closes the
        // popup, adds the gold, and leaves nothing for GiftLoad to return.
        ApiManager.pending.Add(new GIFTITEM { name = "gold", count = 250 });
        s.Press(Main + "GIFTBtn");
        Assert.Equal("250", Popup<BTGiftPopup>(s, BTPOPUP.GIFT).goldCount.text);
        s.Press(Pop + "GIFT/GetBtn");
        Assert.Null(s.Menu.currentPopup);
        Assert.Equal(250, BTPlayerData.Intance.Coin);
        Assert.Empty(ApiManager.GiftLoad());
        s.NoExceptions();
    }

    [Fact]
    public void LanguageButtonChangesTheShownTexts()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        s.Press(Main + "LANGUAGEBtn");
        var lang = Popup<BTLanguageSelect>(s, BTPOPUP.LANGUAGE);
        // English starts highlighted. Choosing Korean switches LeanLocalization and moves the
        // highlight. It must retranslate the open popup's title and also texts in a popup opened
        // afterwards.
        Assert.True(lang.langBtns[(int)BTLangOrder.English].enabled);
        s.Press(Pop + "LANGUAGE/Korean");
        Assert.Equal("Korean", LeanLocalization.CurrentLanguage);
        Assert.True(lang.langBtns[(int)BTLangOrder.Korean].enabled);
        Assert.False(lang.langBtns[(int)BTLangOrder.English].enabled);
        Assert.Equal("언어", GameObject.Find(Pop + "LANGUAGE/Title").GetComponent<TMPro.TextMeshProUGUI>().text);
        s.Press(Pop + "LANGUAGE/CloseBtn");
        s.Press(Main + "HELPBtn");
        Assert.StartsWith("스틱", GameObject.Find(Pop + "HELP/Page1/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        s.NoExceptions();
    }

    [Fact]
    public void FlagPickMovesTheHighlightAndIsSaved()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        s.Press(Main + "FLAGBtn");
        var flag = Popup<BTFlagSelect>(s, BTPOPUP.FLAG);
        // Flag 0 starts highlighted. Picking Flag7 moves the highlight and puts flag_007 on the
        // main screen. The reload at the end shows the pick was saved as PlayerFlag 7.
        Assert.True(flag.flagSelect[0].enabled);
        s.Press(Pop + "FLAG/Flags/Flag7");
        Assert.True(flag.flagSelect[7].enabled);
        Assert.False(flag.flagSelect[0].enabled);
        Assert.Equal("flag_007", s.Menu.flagIcon.sprite.name);
        s.Press(Pop + "FLAG/CloseBtn");
        s.NoExceptions();
        BTPlayerData.Load();
        Assert.Equal(7, BTPlayerData.Intance.PlayerFlag);
    }

    [Fact]
    public void HelpCyclesPagesAndReopensOnTheFirst()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        s.Press(Main + "HELPBtn");
        GameObject[] pages = Popup<BTHelp>(s, BTPOPUP.HELP).pages;
        // Lists the names of the active pages, so exactly one name is expected at a time.
        Func<string> shown = () => string.Join(",", pages.Where(p => p.activeSelf).Select(p => p.name));
        s.Press(Pop + "HELP/NextBtn");
        Assert.Equal("Page2", shown());
        // Two more presses after Page2 come back to Page1, so the pages wrap around.
        s.Press(Pop + "HELP/NextBtn");
        s.Press(Pop + "HELP/NextBtn");
        Assert.Equal("Page1", shown());
        // The popup is closed on Page2. Reopening it must show Page1 again.
        s.Press(Pop + "HELP/NextBtn");
        s.Press(Pop + "HELP/CloseBtn");
        s.Press(Main + "HELPBtn");
        Assert.Equal("Page1", shown());
        s.NoExceptions();
    }

    [Fact]
    public void SoundTogglesMuteMusicAndEffects()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        s.Press(Main + "SETTINGBtn");
        SoundManager sound = SoundManager.Instance;
        // BGM mutes only the music source and shows the sound_off icon. SFX mutes both effect
        // sources. A second BGM press unmutes the music and puts back sound_on.
        s.Press(Pop + "SETTING/BGM");
        Assert.True(sound.AudioSourceInst.mute);
        Assert.False(sound.FXSourceInst.mute);
        Assert.Equal("sound_off", GameObject.Find(Pop + "SETTING/BGM").GetComponent<Image>().sprite.name);
        s.Press(Pop + "SETTING/SFX");
        Assert.True(sound.FXSourceInst.mute && sound.FXLoopSourceInst.mute);
        s.Press(Pop + "SETTING/BGM");
        Assert.False(sound.AudioSourceInst.mute);
        Assert.Equal("sound_on", GameObject.Find(Pop + "SETTING/BGM").GetComponent<Image>().sprite.name);
        s.NoExceptions();
    }

    [Fact]
    public void BannerShowsTheImageAndOpensItsLink()
    {
        using var s = Saved(Tanks(0, "1:tank_01:1"));
        s.Press(Main + "BANNERBtn");
        // The banner must have a loaded texture. Pressing it must open exactly one URL, the
        // current banner's target_url, as recorded by EngineHost.
        Assert.NotNull(GameObject.Find(Pop + "BANNER/Banner").GetComponent<RawImage>().texture);
        s.Press(Pop + "BANNER/Banner");
        Assert.Equal(new[] { Lorvoro.BannerManager.Instance.lastBanner.target_url }, EngineHost.OpenedUrls);
        s.NoExceptions();
    }

    [Fact]
    public void PopupStackHidesTheOneBelowUntilTheTopCloses()
    {
        // A scene with no save, so DAILY is open at the bottom of the stack.
        using var s = new ClientScene();
        GameObject[] p = s.Menu.popups;
        Func<string> shown = () => string.Join(",", p.Where(g => g.activeSelf).Select(g => g.name));
        // FLAG and then HELP stack over DAILY, and only the top popup is active. Each close shows
        // the one below, until none is left and currentPopup is null.
        s.Press(Main + "FLAGBtn");
        s.Press(Main + "HELPBtn");
        Assert.Equal("HELP", shown());
        s.Press(Pop + "HELP/CloseBtn");
        Assert.Equal("FLAG", shown());
        Current(s, BTPOPUP.FLAG);
        s.Press(Pop + "FLAG/CloseBtn");
        Assert.Equal("DAILY", shown());
        s.Press(Pop + "DAILY/CloseBtn");
        Assert.Equal("", shown());
        Assert.Null(s.Menu.currentPopup);
        s.NoExceptions();
    }

    [Fact]
    public void PlayerDataStartsWithOneSelectedTankAndSurvivesAReload()
    {
        string saved;
        using (var s = new ClientScene())
        {
            // A new player owns exactly one tank, which is selected, and has a nickname that is
            // not empty.
            BTPlayerData first = BTPlayerData.Intance;
            Assert.Equal(Assert.Single(first.inventory).uid, first.currentSelectedTank);
            Assert.False(string.IsNullOrEmpty(first.PlayerNickName));
            s.Press(Pop + "DAILY/CloseBtn");
            s.Press(Main + "INVENTORYBtn");
            s.Press(Pop + "INVENTORY/GachaBtn");
            // After the draw and a result of 3 kills the player has 500 coin.
            s.Menu.ResultUpdate(3, 2);
            Assert.Equal(500, first.Coin);
            // Reads the saved file while the first scene is still open, then seeds it into a
            // second scene.
            saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerdata.json"));
        }
        using (var s = Seeded(saved))
        {
            BTPlayerData data = BTPlayerData.Intance;
            // Coin, kills, selection, inventory order and the mission kill count all survive. The
            // next draw gets uid 3, so lastUid was carried over as well.
            Assert.Equal((500, 3, "1"), (data.Coin, data.TotalKill, data.currentSelectedTank));
            Assert.Equal("1,2", string.Join(",", data.inventory.Select(t => t.uid)));
            Assert.Equal(3, Mission3Day.Instance.GetKill());
            s.Press(Pop + "DAILY/CloseBtn");
            s.Press(Main + "INVENTORYBtn");
            s.Press(Pop + "INVENTORY/GachaBtn");
            Assert.NotNull(data.GetByTankUID("3"));
            s.NoExceptions();
        }
    }
}
