/*
 * Resolves, checks, opens, reads and deletes files by special folder plus name, and checks for and
 * locates pictures by numeric id.
 */
using System;
using System.IO;

namespace SELTARIX.Library.Services
{
    public interface IFilesService
    {
        void FileDelete(Environment.SpecialFolder folder, string name);
        bool FileExists(Environment.SpecialFolder folder, string name);
        string Path(Environment.SpecialFolder folder, string name);
        bool PictureExists(long id);
        string PicturePath(long id);
        FileStream Open(Environment.SpecialFolder folder, string name);
        string ReadAllText(Environment.SpecialFolder folder, string name);
    }
}
