/// <summary>
/// MAIN is the player's tank list; MERGE lists the tanks that can be merged into the selected one.
/// </summary>
public enum InventoryType
{
    MAIN,
    MERGE,
}
