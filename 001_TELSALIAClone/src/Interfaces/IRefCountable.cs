/*
 * Reference-counting pair: AddRef, and ReleaseRef, which returns a bool.
 */
namespace TELSALIA.Clone.Interfaces
{
    public interface IRefCountable
    {
        void AddRef();
        bool ReleaseRef();
    }
}
