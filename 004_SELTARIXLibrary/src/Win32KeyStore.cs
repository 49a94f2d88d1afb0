/*
 * Implements IKeyStore on a subkey of HKEY_CURRENT_USER. The constructor opens the subkey writable
 * or creates it. Value reads, writes and deletes lock on the RegistryKey object, Open makes a
 * child store one level below, and Delete removes the whole subtree.
 */
using System;
using Microsoft.Win32;

namespace SELTARIX.Library
{
    /// <summary>
    /// Store Properties in Win32 Registry...
    /// </summary>
    public class Win32KeyStore : IKeyStore
    {

        /// <summary>
        /// Reg Key hirachy...
        /// </summary>
        protected RegistryKey regKey;

        /// <summary>
        /// Reg Key name...
        /// </summary>
        protected string regKeyName;

        /// <summary>
        /// Opens or creates the RegKey CurrentUser/<paramref name="regKeyName"/> for Properties
        /// </summary>
        public Win32KeyStore(string regKeyName)
        {
            this.regKeyName = regKeyName;
            this.regKey = Registry.CurrentUser.OpenSubKey(regKeyName, true);
            if (this.regKey == null)
            {
                this.regKey = Registry.CurrentUser.CreateSubKey(regKeyName);
            }
            if (this.regKey == null)
            {
                throw new Exception("Could not create Regkey: " + regKeyName);
            }
        }

        public object GetValue(string name, object defaultValue)
        {
            lock (this.regKey)
            {
                return this.regKey.GetValue(name, defaultValue);
            }
        }

        public void SetValue(string name, object value)
        {
            lock (this.regKey)
            {
                this.regKey.SetValue(name, value);
            }
        }

        public void DeleteValue(string name)
        {
            lock (this.regKey)
            {
                // RegistryKey.DeleteValue throws when the value does not exist.
                this.regKey.DeleteValue(name);
            }
        }

        /// <summary>
        /// Clears regKey before deleting the tree, so every later call on this instance fails;
        /// DeleteSubKeyTree throws if the key is already gone.
        /// </summary>
        public void Delete()
        {
            lock (this.regKey)
            {
                this.regKey = null;
                Registry.CurrentUser.DeleteSubKeyTree(this.regKeyName, true);
            }
        }

        public IKeyStore Open(string name)
        {
            return new Win32KeyStore(this.regKeyName + "\\" + name);
        }

        /// <summary>
        /// Reads the names without the lock the other members take.
        /// </summary>
        public string[] GetValues()
        {
            return this.regKey.GetValueNames();
        }
    }
}
