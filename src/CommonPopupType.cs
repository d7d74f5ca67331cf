/// <summary>
/// The kinds of common popup: plain, yes/no, timed yes/no, and waiting.
/// </summary>
public enum CommonPopupType
{
    SIMPLE,
    YESNO,
    YESNO_TIMER,
    WAITING,
}
