namespace TELSALIA.Clone.Interfaces
{
    /// <summary>
    /// This means a property is settable.
    /// </summary>
    public interface ISetable
    {
        /// <summary>
        /// Sets the wrapped value.
        /// </summary>
        void SetValue(object value);
    }
}
