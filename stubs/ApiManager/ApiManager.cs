// Stands in for the game's gift API (ApiManager, GIFTITEM): no server here, so it answers from the gifts it
// holds (none unless a caller adds to pending).
using System.Collections.Generic;

public class GIFTITEM
{
    public string name;
    public int count;
}

public static class ApiManager
{
    public static readonly List<GIFTITEM> pending = new List<GIFTITEM>();

    static ApiManager() { UnityEngine.EngineHost.Resetting += pending.Clear; }

    public static List<GIFTITEM> GiftLoad() { return new List<GIFTITEM>(pending); }

    public static void GiftRemove() { pending.Clear(); }
}
