namespace SELTARIX.Library.Types
{
    /// <summary>
    /// The kind of text section being combined; month names are lower-cased in some languages.
    /// </summary>
    public enum TranslationTextSectionType
    {
        none,
        month
    }
}
