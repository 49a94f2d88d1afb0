namespace SELTARIX.Library.Cor.Context
{
    /// <summary>
    /// How a stored picture is fitted into the width and height asked for (CORContext.Files).
    /// </summary>
    public enum StretchMode
    {
        None,
        Stretch,
        Proportional,
        ProportionalExact
    }
}
