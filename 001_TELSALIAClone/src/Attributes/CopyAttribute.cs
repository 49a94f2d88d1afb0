/*
 * Attribute holding per-property copy settings: a CopyBehaviour, a RemoveBehaviour, and the
 * Optional and WithDeleted flags. Both constructors start with RemoveBehaviour.Remove, Optional
 * false and WithDeleted true. The parameterless form picks CopyBehaviour.Copy, not the enum's
 * first value, Ignore.
 */
using TELSALIA.Clone.Classes;
using System;

namespace TELSALIA.Clone.Attributes
{
    public class CopyAttribute : Attribute
    {
        public CopyBehaviour Behaviour { get; set; }
        public RemoveBehaviour Remove { get; set; }
        public bool Optional { get; set; }
        public bool WithDeleted { get; set; }

        public CopyAttribute(CopyBehaviour behaviour)
        {
            Behaviour = behaviour;
            Remove = RemoveBehaviour.Remove;
            Optional = false;
            WithDeleted = true;
        }

        public CopyAttribute()
        {
            Behaviour = CopyBehaviour.Copy;
            Remove = RemoveBehaviour.Remove;
            Optional = false;
            WithDeleted = true;
        }
    }

}
