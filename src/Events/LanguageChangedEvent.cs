namespace Events
{
    /// <summary>The displayed language changed: localized texts are to be read again.</summary>
    public struct LanguageChangedEvent
    {
    }
}
