namespace TELSALIA.Clone.Classes
{
    /// <summary>
    /// Stored as Int16; keep existing member order.
    /// </summary>
    public enum CopyBehaviour : System.Int16
    {
        /// <summary>
        /// The normal behaviour. If at attribute 'Copy' is set, it is copied to destination.
        /// </summary>
        Ignore,
        /// <summary>
        /// The attribute 'Copy' is copied to destination
        /// </summary>
        Copy,
        /// <summary>
        /// Force is even working, if the attribute 'Copy' is not set
        /// </summary>
        Force,
        /// <summary>
        /// The property is not copied.
        /// </summary>
        Skip
    }
}
