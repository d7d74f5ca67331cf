/// <summary>
/// The kinds of daily reward: GACHA or GOLD.
/// </summary>
public enum DailyRewardType
{
    GACHA,
    GOLD,
}
