/*
 * Contract with a single method, AssignTo, taking a target object; every other parameter is
 * optional and defaults to null or to AssignBehaviour.Set.
 */
using TELSALIA.Clone.Classes;
using SELTARIX.Library.Logging;

namespace TELSALIA.Clone.Interfaces
{
    public interface IAssignable
    {
        void AssignTo(object newObject, long? validMask = null, IDataSettings dataSettings = null, ILogger logger = null, AssignBehaviour behaviour = AssignBehaviour.Set, ICloneListener listener = null, CloneOptions options = null);
    }
}
