/*
 * Callback signature receiving source and destination, their types, and the CloneBehaviour.
 */
using System;

namespace TELSALIA.Clone.Classes
{
    public delegate void UpdateForeignKeyHandler(object sender, object from, object to, CloneBehaviour beavhiour, Type fromType, Type toType);
}
