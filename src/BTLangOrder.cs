/// <summary>
/// The languages of the language popup, in button order; each name is a SystemLanguage and a Lean
/// Localization language name.
/// </summary>
public enum BTLangOrder
{
    English,
    Korean,
}
