/*
 * Lets an object report and enter a null state.
 */
namespace SELTARIX.Library.Interfaces
{
    public interface INullable
    {
        bool IsNull();
        void SetNull();
    }
}
