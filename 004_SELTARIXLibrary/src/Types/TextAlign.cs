namespace SELTARIX.Library.Types
{
    /// <summary>
    /// Horizontal alignment of a table cell, written lower-cased into the text-align style.
    /// </summary>
    public enum TextAlign
    {
        Left,
        Center,
        Right
    }
}
