namespace TELSALIA.Clone.Interfaces
{
    /// <summary>
    /// A held object that clears itself instead of being replaced by null.
    /// </summary>
    public interface INullable
    {
        void SetNull();
    }
}
