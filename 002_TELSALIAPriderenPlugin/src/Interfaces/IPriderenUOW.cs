/*
 * IPriderenUOW adds nothing to IDisposable; holders dispose it, for example with using.
 */
using System;

namespace TELSALIA.Prideren.Plugin.Interfaces
{
    public interface IPriderenUOW : IDisposable
    {
    }
}
