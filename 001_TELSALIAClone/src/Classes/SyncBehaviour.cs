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
        Force
    }
}
