namespace TELSALIA.Clone.Classes
{
    /// <summary>
    /// This is the behaviour when removing objects in CopyAttribute.
    /// </summary>
    public enum RemoveBehaviour
    {
        /// <summary>
        /// The destination object will be deleted from database inside <see cref="TELSALIA.Clone.Classes.CloneOptions.RemoveItem"/>.
        /// </summary>
        Remove,
        /// <summary>
        /// The destination object will be set to deleted via <see cref="TELSALIA.Clone.Interfaces.ISetable"/> interface.
        /// </summary>
        SetDeleted,
        /// <summary>
        /// The destination object will be set to deleted via <see cref="TELSALIA.Clone.Interfaces.ISetable"/> interface
        /// and deleted from database via async  inside <see cref="TELSALIA.Clone.Classes.CloneOptions.RemoveItem"/>.
        /// </summary>
        RemoveAndSetDeleted
    }
}
