/// <summary>
/// The member order matters because each value's integer picks the column in every UiText
/// translation array.
/// </summary>
internal enum AppLanguage
{
    Polish,
    English,
    German
}
