/// <summary>
/// A dialog that other code closes through its single Close call.
/// </summary>
public interface IDialog
{
    void Close();
}
