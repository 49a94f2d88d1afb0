/*
 * Downloads a URL to a path asynchronously, reporting progress and taking an abort signal.
 */
using System;
using System.Threading.Tasks;

namespace SELTARIX.Library.Services
{
    public interface IDownloadService
    {
        Task DownloadFileAsync(string url, string path, Action<double,string> progress, Signal abortSignal);
    }
}
