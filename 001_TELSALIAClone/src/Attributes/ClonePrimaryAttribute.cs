/*
 * CloneAttribute preset to CloneBehaviour.PrimaryKey with Clear false, so it is applied without
 * arguments.
 */
using TELSALIA.Clone.Classes;

namespace TELSALIA.Clone.Attributes
{
    /// <summary>
    /// Changes behaviour into CLone.PrimaryKey
    /// </summary>
    public class ClonePrimaryAttribute : CloneAttribute
    {
        public ClonePrimaryAttribute()
            : base(CloneBehaviour.PrimaryKey, false)
        {
        }
    }

}
