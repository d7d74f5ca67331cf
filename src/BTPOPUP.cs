/// <summary>
/// The menu's popups; each value is the popup's index in BTMainUI.popups.
/// </summary>
public enum BTPOPUP
{
    DAILY = 0,
    FLAG = 1,
    LANGUAGE = 2,
    RESULT = 3,
    GIFT = 4,
    HELP = 5,
    INVENTORY = 6,
    MERGE = 7,
    MISSION3DAY = 8,
    LOADING = 9,
    NOTENOUGH = 10,
    RANK_POPUP = 11,
    RANK_REWARD = 12,
    RANKUP = 13,
    SETTING = 14,
    BANNER = 15,
    GETUPGRADE = 16,
    GETGACHA = 17,
}
