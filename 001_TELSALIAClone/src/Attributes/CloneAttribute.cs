/*
 * Attribute holding a CloneBehaviour and a Clear flag; when only the behaviour is passed to the
 * constructor, Clear defaults to false.
 */
using TELSALIA.Clone.Classes;
using System;

namespace TELSALIA.Clone.Attributes
{
    public class CloneAttribute : Attribute
    {
        public CloneBehaviour Behaviour { get; set; }
        public bool Clear { get; set; }

        public CloneAttribute(CloneBehaviour behaviour, bool clear = false)
        {
            Behaviour = behaviour;
            Clear = clear;
        }
    }
}
