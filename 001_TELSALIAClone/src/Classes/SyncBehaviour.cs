namespace TELSALIA.Clone.Classes
{
    /// <summary>
    /// Stored as Int16; keep existing member order.
    /// </summary>
    public enum SyncBehaviour : System.Int16
    {
        /// <summary>
        /// The normal behaviour. If at attribute 'Behaviour' is set to 'Sync', it is synced to destination.
        /// </summary>
        Ignore,
        /// <summary>
        /// The attribute 'Behaviour' is synced to destination
        /// </summary>
        Sync,
        /// <summary>
        /// Force is even working, if the attribute 'Behaviour' is not set
        /// </summary>
        Force,
        /// <summary>
        /// The property is never synced.
        /// </summary>
        Never,
        /// <summary>
        /// The property is skipped when written back to the source.
        /// </summary>
        Skip,
        /// <summary>
        /// The property is only copied; the default when no Sync attribute is set.
        /// </summary>
        OnlyCopy
    }
}
