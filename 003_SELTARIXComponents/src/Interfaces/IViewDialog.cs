namespace SELTARIX.Components.Interfaces
{
    /// <summary>
    /// A dialog that shows data read-only (the lists' View mode).
    /// </summary>
    public interface IViewDialog : IDialog
    {
    }
}
