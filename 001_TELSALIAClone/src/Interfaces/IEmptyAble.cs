/*
 * Exposes a read-only IsEmpty flag on the implementing object.
 */
namespace TELSALIA.Clone.Interfaces
{
    public interface IEmptyAble
    {
        bool IsEmpty  { get; }
    }
}
