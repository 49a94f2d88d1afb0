/*
 * Callback signature that may supply the destination object through its ref parameter.
 */
using System;

namespace TELSALIA.Clone.Classes
{
    public delegate void NeedForeignKeyHandler(object sender, object from, ref object to, CloneBehaviour beavhiour, Type fromType, Type toType);
}
