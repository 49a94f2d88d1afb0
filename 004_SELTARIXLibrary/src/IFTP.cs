/*
 * Declares two file-transfer contracts. IFileSystemFTP works through handles: OpenDirectory and
 * CreateDirectory each return another IFileSystemFTP, and it offers listing, reading, writing,
 * moving and removing. IFTP works against one Server and offers upload, download, rename, remove
 * and listing calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace SELTARIX.Library
{
    public interface IFileSystemFTP
    {
        string Root { get; }

        IEnumerable<string> EnumerateFiles(string path, string searchPattern = null);

        IEnumerable<string> EnumerateFolders(string path);

        bool FileExists(string path);

        void Move(string path, string newPath);

        void Remove(string path = null);

        Stream OpenFile(string path);

        IFileSystemFTP OpenDirectory(string path);

        IFileSystemFTP CreateDirectory(string path);

        Uri GetFileURI(string path);

        void CreateFile(Stream stream, string path);

        void CreateFile(string content, string path, Encoding encoding);

        void DownloadFile(string path, string filename);

        void UploadFile(string filename, string path);

        string DownloadString(string path = null);

        string DownloadString(string path, Encoding encoding);

        /// <summary>
        /// Returns long?, so an implementation can report a missing size as null.
        /// </summary>
        long? FileSize(string filename);
    }

    public interface IFTP
    {
        string Server { get; }

        /// <summary>
        /// Returns success as a bool and passes any message text back through error.
        /// </summary>
        bool UploadFile(string sourceFile, string destFile, ref string error);

        bool UploadFile(Stream sourceFile, string destFile, ref string error);

        void DownloadFile(string path = null, string savePath = null);

        Stream DownloadFile(string path = null);

        Stream DownloadData(string path = null);

        string DownloadString(System.Text.Encoding encoding, string path = null);

        string DownloadString(string path = null);

        /// <summary>
        /// Uses the same pattern: a bool result with message text in the ref error string.
        /// </summary>
        bool FileExists(string filename, ref string error);

        void RenameFile(string path, string newPath);

        void RemoveFile(string path = null);

        List<string> GetContentInfo(string path = null);

        void CreateDirectory(string path = null);

        System.Uri GetFileURI(string path);

        long? FileSize(string filename);
    }
}
