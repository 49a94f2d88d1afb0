/*
 * Contract for producing a copy, returned as object, from data settings; the logger, assign
 * behaviour, listener and options are optional.
 */
using TELSALIA.Clone.Classes;
using SELTARIX.Library.Logging;

namespace TELSALIA.Clone.Interfaces
{
    public interface ICloneableEx
    {
        object CloneEx(
                IDataSettings dataSettings,
                ILogger logger = null,
                AssignBehaviour behaviour = AssignBehaviour.Set,
                ICloneListener listener = null,
                CloneOptions options = null);
    }
}
