/*
 * Attribute holding a SyncBehaviour and an Optional flag. The parameterless constructor picks
 * SyncBehaviour.Sync rather than the enum's first value, Ignore; both constructors leave Optional
 * false.
 */
using TELSALIA.Clone.Classes;
using System;

namespace TELSALIA.Clone.Attributes
{
    public class SyncAttribute : Attribute
    {
        public SyncBehaviour Behaviour { get; set; }
        public bool Optional { get; set; }

        public SyncAttribute(SyncBehaviour behaviour)
        {
            Behaviour = behaviour;
            Optional = false;
        }

        public SyncAttribute()
        {
            Behaviour = SyncBehaviour.Sync;
            Optional = false;
        }
    }


}
