/*
 * Four named options, valued 0 to 3 in declaration order.
 */
using System;



namespace SELTARIX.Library.Extensions
{
    public enum FlattenCyclicOption
    {
        Distinct,
        Throw,
        Double,
        Ignore
    }
}
