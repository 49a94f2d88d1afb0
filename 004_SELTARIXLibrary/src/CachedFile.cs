/*
 * Maps a cache entry to a fixed file path in a per-user folder under a temp directory. The
 * constructor fixes the folder, and the key/value pairs added through AddKeyIfNotNull plus the
 * Name are hashed into the file name. The existence and size checks all test that path. FileName
 * is recomputed on every access, so changing the keys or Name after a check points the next check
 * at a different file. The optional lock object only serializes callers that pass the same object.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;
using System;
using System.Security.Principal;

namespace SELTARIX.Library
{
    public class CachedFile
    {
        /// <summary>
        /// When set, this replaces the "tmp" environment variable as the root folder for every
        /// CachedFile created afterwards; it is read only in the constructor.
        /// </summary>
        public static string TempDir { get; set; }
        public Dictionary<string, object> Keys { get; internal set; }
        public string LocalDir { get; internal set; }
        public string Name { get; set; }
        public string Subdir { get; internal set; }

        public CachedFile(string subdir, string name)
        {
            Keys = new Dictionary<string, object>();
            Name = name;
            Subdir = subdir;
            string username = WindowsIdentity.GetCurrent().Name;
            this.LocalDir = TempDir != null ? Path.Combine(TempDir, "GS_CACHE", username) : Path.Combine(Environment.GetEnvironmentVariable("tmp"), "GS_CACHE", username);
            if (!string.IsNullOrEmpty(Subdir))
            {
                LocalDir = Path.Combine(LocalDir, Subdir);
            }
        }

        public string FileName
        {
            get
            {
                string st = null;
                foreach (var key in Keys.Keys)
                {
                    st += key + "-" + Keys[key].ToString();
                    st += "_";
                }
                if (Name == null) Name = "";
                st += "name-" + Name.Replace("|", "_");
                System.Security.Cryptography.MD5CryptoServiceProvider x = new System.Security.Cryptography.MD5CryptoServiceProvider();
                // Example: keys id=5 then lang=de with Name "a|b.txt" give
                // "id-5_lang-de_name-a_b.txt", encoded with the system default encoding. Its MD5
                // becomes 47 characters of hyphen-separated hex, and ".txt" from Name is appended.
                byte[] bs = System.Text.Encoding.Default.GetBytes(st);
                byte[] hash = x.ComputeHash(bs);
                return Path.Combine(LocalDir, BitConverter.ToString(hash) + Path.GetExtension(Name));
            }
        }

        public bool CreateDirectoryIfNotExists()
        {
            if (!Directory.Exists(LocalDir)) Directory.CreateDirectory(LocalDir);
            return true;
        }

        public void AddKeyIfNotNull(string name, object key)
        {
            if (key != null)
            {
                // Dictionary.Add throws if the name is already present; a null key is skipped, so
                // it leaves no trace in the file name.
                Keys.Add(name, key);
            }
        }

        public bool SizeNotZero(object lockObject = null)
        {
            if (lockObject != null)
            {
                lock (lockObject)
                {
                    // FileInfo.Length throws FileNotFoundException for a missing file, so check
                    // Exists first or use ExistsAndNotSize0.
                    return new FileInfo(FileName).Length > 0;
                }
            }
            else
            {
                return new FileInfo(FileName).Length > 0;
            }
        }

        public bool Exists(object lockObject = null)
        {
            if (lockObject != null)
            {
                lock (lockObject)
                {
                    return File.Exists(FileName);
                }
            }
            else
            {
                return File.Exists(FileName);
            }
        }

        public bool ExistsAndNotSize0(object lockObject = null)
        {
            if (lockObject != null)
            {
                lock (lockObject)
                {
                    return File.Exists(FileName) && new FileInfo(FileName).Length > 0;
                }
            }
            else
            {
                return File.Exists(FileName) && new FileInfo(FileName).Length > 0;
            }
        }

    }
}
