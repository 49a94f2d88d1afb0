/*
 * Empty marker attribute that holds no settings, so only its presence counts.
 */
using System;

namespace TELSALIA.Clone.Attributes
{
    public class CloneableAttribute : Attribute
    {
    }
}
