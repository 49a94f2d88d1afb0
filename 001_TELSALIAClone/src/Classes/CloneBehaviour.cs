using System;

namespace TELSALIA.Clone.Classes
{
    /// <summary>
    /// Stored as Int16; the member order gives the stored numbers, so only append new members.
    /// </summary>
    public enum CloneBehaviour : System.Int16
    {
        /// <summary>
        /// Additional attributes are copied using new at destination
        /// </summary>
        Clone,

        /// <summary>
        /// Additional attributes are copied using new at destination. Primary
        /// key or IDs are ignored.
        /// </summary>
        Copy,
        /// <summary>
        /// The additional attributes are not touched at all. The destination type and/or
        /// instance is left untouched.
        /// </summary>
        Never,
        /// <summary>
        /// The additional attributes are not cloned.
        /// It is expected that the destination has foreign key attributes that can point to
        /// existing entites.
        /// To find the correct new foreign key, we have two possibilites:
        /// - The source implements <see cref="TELSALIA.Clone.Interfaces.IDataContext"/>. 
        ///   In this case we try to find the destination foreign key with foreign keys 
        ///   comparison (thru Primary key and ID). If not found, we set null or we create
        ///   a new object.
        /// - The source implements <see cref="TELSALIA.Clone.Interfaces.ICloneListener"/>.
        ///   We kill can then give the destination foreign key thru this interface.
        ///   If nothing is given, nothing changes.
        /// </summary>
        PrimaryKey
    }
}
