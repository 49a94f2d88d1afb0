/*
 * Defines the Modified event contract and the nullable-input contracts. Because INullableSelector
 * extends IModifyable, a selector both holds an IsNull flag and raises Modified.
 */
using SELTARIX.Components.Delegates;

namespace SELTARIX.Components.Interfaces
{
    public interface IModifyable
    {
        event ModifiedHandler Modified;
    }

    public interface INullableInput
    {
        INullableSelector NullableSelector { get; }
    }

    public interface INullableSelector : IModifyable
    {
        bool IsNull { get; set; }
    }
}
