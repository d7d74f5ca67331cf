// Builds the menu as Unity's menu scene holds it: BTMainUI with popups[] in BTPOPUP order, each popup with the
// components and inspector fields its scripts use, the row prefabs, data assets, placeholder art and the buttons'
// inspector-wired calls; also the "SoundManager" Resources prefab and the "AttachUI" tag.
using System;
using System.Reflection;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneParts;

public static class MenuScene
{
    /// <summary>
    /// Creates the menu and reads the saved player data (Unity starting the app). BTMainUI.Start runs on the
    /// next frame: it sets up the inventory and opens the daily reward when it is due.
    /// </summary>
    public static BTMainUI Build()
    {
        // InGameScene.Build registers the same tag again.
        EngineHost.AddTag("AttachUI");
        // The SoundManager prefab is registered before the menu root is activated.
        RegisterSoundManager();

        var root = new GameObject("MainUI");
        // As in InGameScene, the root stays inactive so BTMainUI.Awake waits until every field
        // below is set.
        root.SetActive(false);
        var ui = root.AddComponent<BTMainUI>();
        root.AddComponent<LateUpdaterLastOrder>();
        // GameData must load: the tankAtlas line dereferences gamedata.data.tankData and fails if
        // it is null.
        ui.gamedata = Resources.Load<GameDataObject>("GameData");
        ui.rankrewarddata = Resources.Load<RankRewardDataObject>("RankRewardData");
        // Twenty sprites have a two-digit index: i=0 gives "rank_01" and i=19 gives "rank_20".
        ui.rankIcons = Sprites(20, i => "rank_" + (i + 1).ToString("00"));
        // There is one placeholder sprite per tank data row, in row order, named after the row's
        // prefabName.
        ui.tankAtlas = Array.ConvertAll(ui.gamedata.data.tankData, t => new Sprite { name = t.prefabName });
        ui.flagIcons = Sprites(119, i => "flag_" + i.ToString("000"));
        ui.uiCamObject = Node(root.transform, "UICamera");
        ui.uiCamObject.AddComponent<Camera>();
        Node(root.transform, "EventSystem").AddComponent<EventSystem>();
        Node(root.transform, "AttachUI").tag = "AttachUI";

        Transform canvas = (ui.CanvasObject = Node(root.transform, "Canvas")).transform;
        Transform main = Node(canvas, "Main").transform;
        ui.coinText = Text(main, "Coin");
        ui.nickNameText = Text(main, "NickName");
        ui.bestKillText = Text(main, "BestKill");
        ui.totalKillText = Text(main, "TotalKill");
        ui.rankIcon = Img(main, "RankIcon");
        ui.rankIconNew = Node(ui.rankIcon.transform, "New", false);
        ui.flagIcon = Img(main, "Flag");
        ui.tankPreview = Img(main, "TankPreview");
        // The buttons are named after the enum value, for example "INVENTORYBtn". The foreach
        // variable is fresh on each pass, so every lambda opens its own popup.
        foreach (BTPOPUP p in new[] { BTPOPUP.INVENTORY, BTPOPUP.MISSION3DAY, BTPOPUP.RANK_POPUP, BTPOPUP.GIFT,
            BTPOPUP.LANGUAGE, BTPOPUP.FLAG, BTPOPUP.HELP, BTPOPUP.SETTING, BTPOPUP.BANNER })
        {
            Btn(main, p + "Btn", () => ui.OpenPopup(p)).gameObject.AddComponent<OnClickPlaySound>();
        }
        PlayButtons(main);

        GameObject preview = Node(canvas, "TankPopupPreview", false);
        ui.tankPopupAnim = preview.AddComponent<Animator>();
        ui.tankPopupPreview = preview.AddComponent<Image>();

        Transform popups = Node(canvas, "Popups").transform;
        // Slot i holds the node named Enum.GetName(typeof(BTPOPUP), i). That is the node for
        // (BTPOPUP)i only while the enum covers 0 to 17; for a missing value GetName returns null.
        ui.popups = new GameObject[18];
        for (int i = 0; i < ui.popups.Length; i++)
        {
            ui.popups[i] = Node(popups, Enum.GetName(typeof(BTPOPUP), i), false);
            // Each title key is "POPUP_" plus the enum name, for example "POPUP_INVENTORY".
            Text(ui.popups[i].transform, "Title").gameObject.AddComponent<LocalizeTMPText>().lang_Key = "POPUP_" + (BTPOPUP)i;
            // These five popups get no generic close button. MISSION3DAY gets its own CloseBtn,
            // wired to CloseMission, further down.
            if (Array.IndexOf(new[] { BTPOPUP.MISSION3DAY, BTPOPUP.LOADING, BTPOPUP.RANKUP, BTPOPUP.GETUPGRADE, BTPOPUP.GETGACHA }, (BTPOPUP)i) < 0)
            {
                Btn(ui.popups[i].transform, "CloseBtn", ui.ClosePopup);
            }
        }
        // The local function maps a popup kind to its node, so it only works after the array above
        // is filled.
        Transform t(BTPOPUP p) => ui.popups[(int)p].transform;

        var daily = Add<BTDailyReward>(t(BTPOPUP.DAILY));
        daily.rewardItem = new BTDailyRewardItem[7];
        for (int i = 0; i < 7; i++)
        {
            // The days are numbered from 1, so reward item 0 lives under "Day1" and item 6 under
            // "Day7".
            var item = daily.rewardItem[i] = Add<BTDailyRewardItem>(Node(t(BTPOPUP.DAILY), "Day" + (i + 1)).transform);
            item.txtDay = Text(item.transform, "Day");
            item.txtCount = Text(item.transform, "Count");
            item.gacha = Img(item.transform, "Gacha");
            item.gold = Img(item.transform, "Gold");
            // Passing null leaves the button with no listener.
            item.btnGet = Btn(item.transform, "GetBtn", null);
        }

        var flag = Add<BTFlagSelect>(t(BTPOPUP.FLAG));
        // The flag popup shares ui.flagIcons, so it builds 119 buttons.
        flag.flags = ui.flagIcons;
        flag.flagRoot = Node(t(BTPOPUP.FLAG), "Flags").transform;
        for (int i = 0; i < flag.flags.Length; i++)
        {
            // n copies i. If the lambda captured the for variable directly, every button would
            // select flag 119.
            int n = i;
            Button b = Btn(flag.flagRoot, "Flag" + i, () => flag.SelectFlag(n));
            b.gameObject.AddComponent<Image>().sprite = flag.flags[i];
            // flagSelect is appended in the same order as the buttons, so index i is flag i's
            // overlay, which starts hidden.
            flag.flagSelect.Add(Img(b.transform, "Select"));
            flag.flagSelect[i].enabled = false;
        }

        var lang = Add<BTLanguageSelect>(t(BTPOPUP.LANGUAGE));
        // There is one button per BTLangOrder name, in enum order. A click calls
        // lang.OnChangeLanguage first, then ui.OnLanguageChange, in the order the listeners were
        // added.
        string[] langs = Enum.GetNames(typeof(BTLangOrder));
        lang.langBtnGO = new GameObject[langs.Length];
        lang.langBtns = new Image[langs.Length];
        for (int i = 0; i < langs.Length; i++)
        {
            Button b = Btn(t(BTPOPUP.LANGUAGE), langs[i], lang.OnChangeLanguage);
            b.onClick.AddListener(ui.OnLanguageChange);
            lang.langBtnGO[i] = b.gameObject;
            lang.langBtns[i] = Img(b.transform, "Select");
        }

        ui.resultKill = Text(t(BTPOPUP.RESULT), "Kill");
        ui.resultLevel = Text(t(BTPOPUP.RESULT), "Level");
        // The result popup gets its own PlayBtn and PlayOfflineBtn.
        PlayButtons(t(BTPOPUP.RESULT));

        var gift = Add<BTGiftPopup>(t(BTPOPUP.GIFT));
        gift.goldCount = Text(t(BTPOPUP.GIFT), "GoldCount");
        Btn(t(BTPOPUP.GIFT), "GetBtn", gift.GetGift);

        var help = Add<BTHelp>(t(BTPOPUP.HELP));
        help.pages = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Only Page1 starts active, and the text keys run from "HELP_01" to "HELP_03".
            help.pages[i] = Node(t(BTPOPUP.HELP), "Page" + (i + 1), i == 0);
            Text(help.pages[i].transform, "Text").gameObject.AddComponent<LocalizeTMPText>().lang_Key = "HELP_0" + (i + 1);
        }
        help.nextBtn = Btn(t(BTPOPUP.HELP), "NextBtn", null);

        // This single row prefab is shared by the MAIN and MERGE inventories.
        GameObject row = EngineHost.CreatePrefab("TankItem");
        var rowItem = row.AddComponent<BTInventoryItem>();
        row.AddComponent<Button>();
        row.AddComponent<TankItemClick>();
        rowItem.lvl = Text(row.transform, "Level");
        rowItem.stateBG = Node(row.transform, "StateBG", false);
        rowItem.stateText = Node(row.transform, "StateText", false);
        rowItem.tankImage = Img(row.transform, "Tank");
        // The type icons are kept in the order A, D, S.
        rowItem.tankType = new[] { Img(row.transform, "TypeA"), Img(row.transform, "TypeD"), Img(row.transform, "TypeS") };
        rowItem.selectFrame = Node(row.transform, "SelectFrame", false);
        rowItem.newText = Node(row.transform, "New", false);

        BTInventory inventory = Inventory(t(BTPOPUP.INVENTORY), InventoryType.MAIN, row);
        inventory.tankDesc = Text(t(BTPOPUP.INVENTORY), "TankDesc");
        inventory.tankAttrAtk = Text(t(BTPOPUP.INVENTORY), "Atk");
        inventory.tankAttrDef = Text(t(BTPOPUP.INVENTORY), "Def");
        inventory.tankAttrSpd = Text(t(BTPOPUP.INVENTORY), "Spd");
        // All three sort buttons call SortModeToggle with their number. Only Sort1 carries the
        // mode indicators: Uid starts visible and Level starts hidden.
        Button sort1 = Btn(t(BTPOPUP.INVENTORY), "Sort1Btn", () => inventory.SortModeToggle(1));
        inventory.sortModeUid = Node(sort1.transform, "Uid");
        inventory.sortModeLevel = Node(sort1.transform, "Level", false);
        Btn(t(BTPOPUP.INVENTORY), "Sort2Btn", () => inventory.SortModeToggle(2));
        Btn(t(BTPOPUP.INVENTORY), "Sort3Btn", () => inventory.SortModeToggle(3));
        Button gacha = Btn(t(BTPOPUP.INVENTORY), "GachaBtn", inventory.GatchaTank);
        // The cost text on the gacha button is driven by the "GATCHA_COST" setting key.
        var cost = Add<BTGameSettingToTMP>(gacha.transform);
        cost.targetText = Text(gacha.transform, "Cost");
        cost.gameSettingKey = "GATCHA_COST";
        inventory.upgradeBtn = Btn(t(BTPOPUP.INVENTORY), "UpgradeBtn", ui.OpenMergeList);
        // The merge inventory reuses the row prefab and adds a NoStuff node that starts hidden.
        Inventory(t(BTPOPUP.MERGE), InventoryType.MERGE, row).noStuffItem = Node(t(BTPOPUP.MERGE), "NoStuff", false);

        var mission = Add<BTMission3Day>(t(BTPOPUP.MISSION3DAY));
        // The six arrays run in parallel, each with 3 entries, and index i is the node "Day" +
        // (i+1).
        mission.completeBG = new Image[3];
        mission.gauage = new Image[3];
        mission.textDay = new TextMeshProUGUI[3];
        mission.textMissionCount = new TextMeshProUGUI[3];
        mission.textComplete = new TextMeshProUGUI[3];
        mission.bgAlpha = new CanvasGroup[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject day = Node(t(BTPOPUP.MISSION3DAY), "Day" + (i + 1));
            mission.bgAlpha[i] = day.AddComponent<CanvasGroup>();
            mission.completeBG[i] = Img(day.transform, "CompleteBG");
            mission.gauage[i] = Img(day.transform, "Gauge");
            mission.textDay[i] = Text(day.transform, "Day");
            mission.textMissionCount[i] = Text(day.transform, "Count");
            mission.textComplete[i] = Text(day.transform, "Complete");
        }
        mission.btnGet = Btn(t(BTPOPUP.MISSION3DAY), "GetBtn", mission.OnGetClick);
        Btn(t(BTPOPUP.MISSION3DAY), "CloseBtn", mission.CloseMission);

        Text(t(BTPOPUP.LOADING), "Text");
        Text(t(BTPOPUP.NOTENOUGH), "Text");

        // The rank row's root Image serves as greenBG. The row component, not its GameObject, is
        // handed to the scroller as rankPrefab.
        GameObject rankRow = EngineHost.CreatePrefab("RankItem");
        var rankItem = rankRow.AddComponent<BTRankRewardItem>();
        rankItem.greenBG = rankRow.AddComponent<Image>();
        rankItem.rankIcon = Img(rankRow.transform, "RankIcon");
        rankItem.targetKill = Text(rankRow.transform, "TargetKill");
        rankItem.rewardIconTank = Img(rankRow.transform, "RewardTank");
        rankItem.rewardIconGold = Img(rankRow.transform, "RewardGold");
        rankItem.rewardValue = Text(rankRow.transform, "RewardValue");
        rankItem.getReward = Btn(rankRow.transform, "GetBtn", null);
        rankItem.nextArrow = Img(rankRow.transform, "NextArrow");
        rankItem.completeText = Text(rankRow.transform, "Complete");

        var rank = Add<BTRankRewardPopup>(t(BTPOPUP.RANK_POPUP));
        rank.scroller = Add<EnhancedScroller>(Node(t(BTPOPUP.RANK_POPUP), "Scroller").transform);
        rank.rankPrefab = rankItem;
        rank.totalKill = Text(t(BTPOPUP.RANK_POPUP), "TotalKill");
        // BTRankRewardPopup sits on RANK_POPUP, but its reward fields and buttons point into the
        // RANK_REWARD popup.
        rank.rewardIconTank = Img(t(BTPOPUP.RANK_REWARD), "RewardTank");
        rank.rewardIconGold = Img(t(BTPOPUP.RANK_REWARD), "RewardGold");
        rank.rewardValue = Text(t(BTPOPUP.RANK_REWARD), "Value");
        Btn(t(BTPOPUP.RANK_REWARD), "GetBtn", rank.ButtonRankRewardGet);
        Btn(t(BTPOPUP.RANK_REWARD), "DoubleBtn", rank.ButtonRankRewardDoubleGet);

        var rankUp = Add<BTRankUp>(t(BTPOPUP.RANKUP));
        // The one-argument Add puts the Animator on the popup object itself, not on a child.
        rankUp.rootAnimator = Add<Animator>(t(BTPOPUP.RANKUP));
        rankUp.rankicon1 = Img(t(BTPOPUP.RANKUP), "Rank1");
        rankUp.rankicon2 = Img(t(BTPOPUP.RANKUP), "Rank2");
        rankUp.buttonOK = Btn(t(BTPOPUP.RANKUP), "OkBtn", null);

        // Both toggles start on.
        SoundToggle(t(BTPOPUP.SETTING), "BGM", ui.OnBGMToggle);
        SoundToggle(t(BTPOPUP.SETTING), "SFX", ui.OnSFXToggle);

        var banner = Add<BannerAutoLoad>(t(BTPOPUP.BANNER));
        banner.bannerButton = Btn(t(BTPOPUP.BANNER), "Banner", null);
        banner.bannerTexture = banner.bannerButton.gameObject.AddComponent<RawImage>();

        var upgrade = Add<BTUpgradePopup>(t(BTPOPUP.GETUPGRADE));
        upgrade.tankName = Text(t(BTPOPUP.GETUPGRADE), "TankName");
        upgrade.star = Stars(t(BTPOPUP.GETUPGRADE));

        var gachaPopup = Add<BTGachaPopup>(t(BTPOPUP.GETGACHA));
        // The gacha popup shares the animator from the TankPopupPreview node rather than owning
        // its own.
        gachaPopup.animator = ui.tankPopupAnim;
        gachaPopup.tankName = Text(t(BTPOPUP.GETGACHA), "TankName");
        gachaPopup.star = Stars(t(BTPOPUP.GETGACHA));

        // A new run: the game's statics that hold player data start empty.
        typeof(Mission3Day).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // These static flags keep their values across builds in the same process, so they are
        // cleared here along with Mission3Day's instance.
        BTMainUI.isRankIconDirty = BTMainUI.isRankUpDirty = false;

        // Activation runs the Awake methods here, while BTPlayerData.Load runs afterwards. Start,
        // on the next frame, sees the loaded data.
        root.SetActive(true);
        BTPlayerData.Load();
        return ui;
    }

    static void RegisterSoundManager()
    {
        GameObject go = EngineHost.CreatePrefab("SoundManager");
        var sound = go.AddComponent<SoundManager>();
        sound.AudioSourceInst = go.AddComponent<AudioSource>();
        // The clip holds 44100 samples at 44100 Hz, which is one second of silent mono, played on
        // a loop.
        sound.AudioSourceInst.clip = AudioClip.Create("bgm", 44100, 1, 44100, false);
        sound.AudioSourceInst.loop = true;
        sound.FXSourceInst = go.AddComponent<AudioSource>();
        sound.FXLoopSourceInst = go.AddComponent<AudioSource>();
        sound.AudioDatas = new AudioClip[20];
        for (int i = 0; i < sound.AudioDatas.Length; i++)
        {
            // Twenty clips are named "sfx_00" through "sfx_19". Each is 22050 samples at 44100 Hz,
            // which is half a second.
            sound.AudioDatas[i] = AudioClip.Create("sfx_" + i.ToString("00"), 22050, 1, 44100, false);
        }
        EngineHost.RegisterPrefab("SoundManager", go);
    }

    static void PlayButtons(Transform parent)
    {
        // TankClient3.instance is read when the button is clicked, not when it is built, so the
        // menu can exist before InGameScene creates TankClient3.
        Btn(parent, "PlayBtn", () => TankClient3.instance.OnConnect());
        Btn(parent, "PlayOfflineBtn", () => TankClient3.instance.OnConnectSingle());
    }

    static BTInventory Inventory(Transform popup, InventoryType type, GameObject row)
    {
        var inventory = Add<BTInventory>(popup);
        inventory.inventoryType = type;
        inventory.prefab = row;
        inventory.scroll = Add<ScrollRect>(Node(popup, "Scroll").transform);
        inventory.contentRoot = Node(inventory.scroll.transform, "Content").transform;
        inventory.tankName = Text(popup, "TankName");
        Transform levels = Node(popup, "Levels").transform;
        // The level foregrounds run from Lv1 to Lv10, at indices 0 to 9.
        inventory.level_fg = new Image[10];
        for (int i = 0; i < 10; i++)
        {
            inventory.level_fg[i] = Img(levels, "Lv" + (i + 1));
        }
        return inventory;
    }

    static BTStarIcon[] Stars(Transform popup)
    {
        Transform stars = Node(popup, "Stars").transform;
        // Ten stars are created, Star1 to Star10, each holding its own Image and transform.
        var star = new BTStarIcon[10];
        for (int i = 0; i < 10; i++)
        {
            star[i] = Add<BTStarIcon>(Node(stars, "Star" + (i + 1)).transform);
            star[i].star_icon = star[i].gameObject.AddComponent<Image>();
            star[i].thisTransform = star[i].transform;
        }
        return star;
    }

    static void SoundToggle(Transform popup, string name, UnityAction<bool> onChange)
    {
        GameObject go = Node(popup, name);
        var toggle = go.AddComponent<Toggle>();
        // isOn is set before the listener is added, so this starting value never calls onChange.
        toggle.isOn = true;
        var swap = go.AddComponent<ToggleImageSwap>();
        swap.targetImage = go.AddComponent<Image>();
        swap.onImage = new Sprite { name = "sound_on" };
        swap.offImage = new Sprite { name = "sound_off" };
        toggle.onValueChanged.AddListener(onChange);
    }

    /// <summary>
    /// Unlike InGameScene.Add, this adds T to the given object itself; callers create the child
    /// first with Node.
    /// </summary>
    static T Add<T>(Transform on) where T : Component { return on.gameObject.AddComponent<T>(); }

    static TextMeshProUGUI Text(Transform parent, string name) { return Add<TextMeshProUGUI>(Node(parent, name).transform); }

    static Image Img(Transform parent, string name) { return Add<Image>(Node(parent, name).transform); }

    static Button Btn(Transform parent, string name, UnityAction onClick)
    {
        var button = Add<Button>(Node(parent, name).transform);
        // A null onClick leaves the button with no listener.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }
}

/// <summary>
/// The tank row prefab's Button → BTInventoryItem.OnTankClick, wired in Unity's inspector; kept on clones.
/// </summary>
public class TankItemClick : MonoBehaviour
{
    void Awake()
    {
        // The listener is added in each instance's Awake, so every clone's Button calls that
        // clone's own BTInventoryItem.
        GetComponent<Button>().onClick.AddListener(GetComponent<BTInventoryItem>().OnTankClick);
    }
}
