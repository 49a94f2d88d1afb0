using System;

namespace TELSALIA.Clone.Classes
{
    /// <summary>
    /// The direction for <see cref="TELSALIA.Clone.Attributes.DirectionAttribute"/>.
    /// </summary>
    public enum SyncDirection : System.Int16
    {
        /// <summary>
        /// The attribute, which specifies direction will be synced, when sync is from destination to source.
        /// </summary>
        FromSource,
        /// <summary>
        /// The attribute, whicjh specifies direction will be synced, when sync is from source to destination.
        /// </summary>
        ToSource
    }
}
