/*
 * Wraps FtpWebRequest to move files and directories between the local machine and one FTP server.
 * The download methods can also take a full URI when no server was given. Every call builds a new
 * request from the four stored fields, sends one FTP command and closes the response. The class
 * keeps no other state. The path-based uploads report failures through a ref error string and a
 * false result. Most other methods let exceptions reach the caller. ListTree walks a remote tree
 * breadth-first by pairing a plain name listing with a detailed listing of the same folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Security;
using System.Security.Cryptography;

namespace SELTARIX.Library
{
    public class FTP : IFTP
    {
        public string Server => server;
        private string server = "";
        private string username = "";
        private string password = "";
        private bool passive = true;
        public FTP(string server, string username, string password, bool passive)
        {
            this.server = server;
            this.username = username;
            this.password = password;
            this.passive = passive;
        }
        /// <summary>
        /// Leaves server as the empty string, so DownloadFile, DownloadData and DownloadString
        /// treat their path as the whole URI.
        /// </summary>
        public FTP(string username, string password, bool passive)
        {
            this.username = username;
            this.password = password;
            this.passive = passive;
        }
        private FtpWebRequest getRequest(string filename, string method = WebRequestMethods.Ftp.UploadFile)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + server + "/" + filename);
            request.Proxy = new WebProxy();
            request.Method = method;
            request.UsePassive = passive;
            request.UseBinary = true;
            request.KeepAlive = false;
            request.Credentials = new NetworkCredential(username, password);
            return request;
        }
        /// <summary>
        /// Creates the destination first; CreateDirectory ignores errors, so an existing folder
        /// does not stop the upload. Files are uploaded before subfolders, and the first failure
        /// returns false with error already set by the failing call. Example: source folder a
        /// holding x.txt and subfolder b gives dest/x.txt, then dest/b and its contents.
        /// </summary>
        public bool UploadDirectory(string sourceDirectory, string destDirectory, bool recursive, ref string error)
        {
            try
            {
                CreateDirectory(destDirectory);
                foreach (string file in Directory.GetFiles(sourceDirectory))
                    if (!UploadFile(file, destDirectory + "/" + Path.GetFileName(file), ref error))
                        return false;
                if (recursive)
                    foreach (string dir in Directory.GetDirectories(sourceDirectory))
                        if (!UploadDirectory(dir, destDirectory + "/" + Path.GetFileName(dir), true, ref error))
                            return false;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Any exception, including a missing local file or a refused transfer, becomes a false
        /// result with the message in error.
        /// </summary>
        public bool UploadFile(string sourceFile, string destFile, ref string error)
        {
            try
            {
                FtpWebRequest request = getRequest(destFile);
                FileStream fs = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // The whole file is held in memory. Convert.ToInt32 throws OverflowException for
                // files over int.MaxValue bytes, and that exception is caught like any other.
                byte[] buffer = new byte[fs.Length];
                fs.Read(buffer, 0, Convert.ToInt32(fs.Length));
                fs.Flush();
                fs.Close();
                // The request stream is opened only after the local file is closed, so the local
                // handle is released before the network transfer starts.
                Stream stream = request.GetRequestStream();
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Copies sourceFile from its current position to its end. This overload has no try block,
        /// so failures throw instead of filling error, and it returns true whenever it returns at
        /// all.
        /// </summary>
        public bool UploadFile(Stream sourceFile, string destFile, ref string error)
        {
            FtpWebRequest request = getRequest(destFile);
            var ms = new MemoryStream();
            sourceFile.CopyTo(ms);
            Stream stream = request.GetRequestStream();
            // GetBuffer can be longer than the data written, so ms.Length bounds the bytes sent.
            stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
            stream.Close();
            return true;
        }
        /// <summary>
        /// Uses the size command as a probe: any reply means the file exists, and any WebException
        /// means false. Other exception types still propagate, and error is never written.
        /// </summary>
        public bool FileExists(string filename, ref string error)
        {
            try
            {
                FtpWebRequest request = getRequest(filename, WebRequestMethods.Ftp.GetFileSize);
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                    return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
        /// <summary>
        /// ContentLength carries the size from the server's reply; a WebException, such as a
        /// missing file, gives null.
        /// </summary>
        public long? FileSize(string filename)
        {
            try
            {
                FtpWebRequest request = getRequest(filename, WebRequestMethods.Ftp.GetFileSize);
                using (var response = request.GetResponse())
                    return response.ContentLength;
            }
            catch (WebException)
            {
                return null;
            }
        }
        #region "system commands"
        public List<string> GetContentInfo(string path = null)
        {
            string addr = "ftp://" + server + "/" + path;
            if (!addr.EndsWith("/"))
            {
                addr += "/";
            }
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(addr);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.UsePassive = passive;
            StreamReader response = new StreamReader(((FtpWebResponse)request.GetResponse()).GetResponseStream());
            List<string> entries = new List<string>();
            string line = response.ReadLine();
            // Reads to the end of the stream; empty lines are skipped.
            while (line != null)
            {
                if (line.Length > 0)
                    entries.Add(line);
                line = response.ReadLine();
            }
            response.Close();
            return entries;
        }
        /// <summary>
        /// ftp下载文件到本地
        /// </summary>
        public void DownloadFile(string path = null, string savePath = null)
        {
            // An empty server means path must already be a complete ftp URI.
            string uri = !string.IsNullOrEmpty(server) ? "ftp://" + server + "/" + path : path;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.UsePassive = passive;
            // Both timeouts are in milliseconds, about 2.8 hours each.
            request.Timeout = 10000000;
            request.KeepAlive = false;
            request.ReadWriteTimeout = 10000000;

            try
            {
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Stream ftpStream = response.GetResponseStream();
                // FileMode.Create overwrites an existing local file or creates a new one.
                using (FileStream outputStream = new FileStream(savePath, FileMode.Create))
                {
                    int bufferSize = 2048;
                    byte[] buffer = new byte[bufferSize];
                    int readCount = ftpStream.Read(buffer, 0, bufferSize);
                    int totalCount = 0;
                    while (readCount > 0)
                    {
                        outputStream.Write(buffer, 0, readCount);
                        readCount = ftpStream.Read(buffer, 0, bufferSize);
                        totalCount += readCount;
                    }
                }
                ftpStream.Close();
                response.Close();
                return;
            }
            catch (Exception e)
            {
                // Every failure, including local write errors or a null savePath, is rethrown as
                // FileNotFoundException with the URI as message and the original as inner
                // exception.
                throw new FileNotFoundException(uri, e);
            }
        }
        /// <summary>
        /// 返回MemoryStream
        /// </summary>
        public Stream DownloadFile(string path = null)
        {
            string uri = !string.IsNullOrEmpty(server) ? "ftp://" + server + "/" + path : path;
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.UsePassive = passive;
            request.Timeout = 10000000;
            request.KeepAlive = false;
            request.ReadWriteTimeout = 10000000;

            // The whole remote file is buffered in memory. The caller owns the returned stream and
            // should dispose it.
            MemoryStream mStream = new MemoryStream();
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            Stream ftpStream = response.GetResponseStream();
            int bufferSize = 2048;
            byte[] buffer = new byte[bufferSize];
            int readCount = ftpStream.Read(buffer, 0, bufferSize);
            int totalCount = 0;
            while (readCount > 0)
            {
                mStream.Write(buffer, 0, readCount);
                readCount = ftpStream.Read(buffer, 0, bufferSize);
                totalCount += readCount;
            }
            ftpStream.Close();
            response.Close();
            // Rewinds so the caller reads from the first byte rather than from the end.
            mStream.Position = 0;
            return mStream;
        }
        /// <summary>
        /// Same request as the stream-returning DownloadFile, but copied with CopyTo, and any
        /// exception propagates unwrapped.
        /// </summary>
        public Stream DownloadData(string path = null)
        {
            // Escapes '#' so the URI parser keeps it in the path instead of cutting it off as a
            // fragment; other reserved characters are passed through as given.
            string uri = (!string.IsNullOrEmpty(server) ? "ftp://" + server + "/" + path : path).Replace("#", "%23");
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DownloadFile;
            request.UsePassive = passive;
            request.Timeout = 10000000;
            request.KeepAlive = false;
            request.ReadWriteTimeout = 10000000;

            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            Stream ftpStream = response.GetResponseStream();
            MemoryStream mStream = new MemoryStream();
            ftpStream.CopyTo(mStream);
            mStream.Position = 0;
            ftpStream.Close();
            response.Close();
            return 
                mStream;
        }
        /// <summary>
        /// The as cast yields a MemoryStream because DownloadData always returns one. GetBuffer is
        /// read only up to Length, so unused capacity is not decoded. UTF-8 is fixed here.
        /// </summary>
        public string DownloadString(string path = null)
        {
            using (var mStream = DownloadData(path) as MemoryStream)
            {
                return System.Text.Encoding.UTF8.GetString(mStream.GetBuffer(), 0, (int)mStream.Length);
            }
        }
        /// <summary>
        /// Same as the UTF-8 overload but decodes with the caller's encoding.
        /// </summary>
        public string DownloadString(System.Text.Encoding encoding, string path = null)
        {
            using (var mStream = DownloadData(path) as MemoryStream)
            {
                return encoding.GetString(mStream.GetBuffer(), 0, (int)mStream.Length);
            }
        }
        /// <summary>
        /// Sends a delete command; a refused or missing file surfaces as a WebException from
        /// GetResponse.
        /// </summary>
        public void RemoveFile(string path = null)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + server + "/" + path);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.DeleteFile;
            request.UsePassive = passive;
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            response.Close();
            return;
        }
        /// <summary>
        /// newPath goes to RenameTo as given, without the server prefix, so it is read by the
        /// server rather than by this class.
        /// </summary>
        public void RenameFile(string path, string newPath)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + server + "/" + path);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.Rename;
            request.UsePassive = passive;
            request.RenameTo = newPath;
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            response.Close();
            return;
        }
        /// <summary>
        /// Sends a remove-directory command; errors propagate as WebException.
        /// </summary>
        public void RemoveDirectory(string path = null)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + server + "/" + path);
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.RemoveDirectory;
            request.UsePassive = passive;
            FtpWebResponse response = (FtpWebResponse)request.GetResponse();
            response.Close();
            return;
        }
        /// <summary>
        /// All exceptions are swallowed, so an existing directory and a real failure both return
        /// silently. UploadDirectory depends on this when the target already exists.
        /// </summary>
        public void CreateDirectory(string path = null)
        {
            string strURI = "ftp://" + server + "/" + path;
            try
            {
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(strURI);
                request.Credentials = new NetworkCredential(username, password);
                request.Method = WebRequestMethods.Ftp.MakeDirectory;
                request.UsePassive = passive;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                response.Close();
            }
            catch (Exception)
            {

            }
            return;
        }

        public string[] ListTree(string path = null, params string[] excludeDirectories)
        {
            string addr = "ftp://" + server + "/" + path;
            List<string> files = new List<string>();
            Queue<string> dirs = new Queue<string>();
            dirs.Enqueue(addr);
            while (dirs.Count > 0)
            {
                string fld = dirs.Dequeue();
                List<string> r = new List<string>();

                FtpWebRequest requestFiles = (FtpWebRequest)WebRequest.Create(fld);
                requestFiles.Credentials = new NetworkCredential(username, password);
                requestFiles.UsePassive = passive;
                requestFiles.Method = WebRequestMethods.Ftp.ListDirectory;
                using (StreamReader readerFiles = new StreamReader(requestFiles.GetResponse().GetResponseStream()))
                {
                    string line = readerFiles.ReadLine();
                    while (line != null)
                    {
                        // Names are trimmed so the EndsWith match against detail lines below is
                        // not thrown off by stray whitespace.
                        r.Add(line.Trim());
                        line = readerFiles.ReadLine();
                    }
                }
                FtpWebRequest requestDir = (FtpWebRequest)WebRequest.Create(fld);
                requestDir.Credentials = new NetworkCredential(username, password);
                requestDir.UsePassive = passive;
                requestDir.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                using (StreamReader reader = new StreamReader(requestDir.GetResponse().GetResponseStream()))
                {
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        // Detail lines from Unix-style servers start with 'd' for directories, and
                        // DOS-style listings mark them with <DIR>. ToLower also lets a leading 'D'
                        // count.
                        if (line.Trim().ToLower().StartsWith("d") || line.Contains(" <DIR> "))
                        {
                            // The longest name that ends the line after a blank; a line whose
                            // name is not listed is skipped.
                            string subdir = r.Where(x => line.EndsWith(" " + x)).OrderByDescending(x => x.Length).FirstOrDefault();
                            // Removing the matched name keeps directories out of the file list and
                            // stops one name from matching a second detail line.
                            r.Remove(subdir);
                            if (subdir != null && !excludeDirectories.Contains(subdir))
                            {
                                dirs.Enqueue(fld + subdir + "/");
                            }
                        }
                        line = reader.ReadLine();
                    }
                }
                // Whatever is left in r was not matched as a directory and is reported as a file
                // under this folder's URI.
                files.AddRange(r.Select(f => fld + f));
            }
            return files.ToArray();
        }

        /// <summary>
        /// Builds the Uri locally without contacting the server; Uri throws UriFormatException if
        /// the combined string is not a valid URI.
        /// </summary>
        public Uri GetFileURI(string path)
        {
            return new Uri("ftp://" + server + "/" + path);
        }
        #endregion
    }
}
