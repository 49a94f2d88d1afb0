namespace SELTARIX.Components.Classes
{
    /// <summary>
    /// A table of rows and column headers that a list handler can hand back instead of items
    /// (PopulateListEventArgs.Worksheet). Only the type is used so far; its rows come with the
    /// Worksheet model (Components issue 11).
    /// </summary>
    public class Worksheet
    {
    }
}
