/*
 * Attribute carrying one SyncDirection, set by the constructor and changeable afterwards through
 * the property.
 */
using TELSALIA.Clone.Classes;
using System;

namespace TELSALIA.Clone.Attributes
{
    public class DirectionAttribute : Attribute
    {
        public SyncDirection Direction { get; set; }
        public DirectionAttribute(SyncDirection direction)
        {
            Direction = direction;
        }
    }
}
