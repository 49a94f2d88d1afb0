/*
 * Callback signature receiving a sender, a source object and its type.
 */
using System;

namespace TELSALIA.Clone.Classes
{
    public delegate void IgnoreForeignKeyHandler(object sender, object from, Type fromType);
}
