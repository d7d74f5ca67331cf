/// <summary>
/// Implemented by objects that refresh themselves when the language changes.
/// </summary>
public interface ILanguageChange
{
    void OnLanguageChange();
}
