namespace TELSALIA.Clone.Classes
{
    /// <summary>
    /// Chooses whether a null source value may overwrite the destination.
    /// </summary>
    public enum AssignBehaviour
    {
        /// <summary>
        /// The standard behaviour. This will assign the original value to the destination object (via assign or set).
        /// </summary>
        Set,

        /// <summary>
        /// This will assign the original value only if it is not null. 
        /// </summary>
        SetIfNotNull
    }
}
