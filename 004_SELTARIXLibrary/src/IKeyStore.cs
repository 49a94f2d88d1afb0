/*
 * Declares a nested name-value store. Open returns a child store, and GetValue takes a default
 * value.
 */
using System;



namespace SELTARIX.Library
{
    public interface IKeyStore
    {
        object GetValue(String name, object defaultValue);
        void SetValue(String name, Object value);
        void DeleteValue(String name);
        void Delete();
        IKeyStore Open(String name);
        string[] GetValues();
    }
}
