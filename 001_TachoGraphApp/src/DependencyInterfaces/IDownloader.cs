using System;
using TachoGraphApp.AppEventsModel;

namespace TachoGraphApp.DependencyInterfaces
{
    /// <summary>
    /// Abstraction class for performing Platform specific file download operations.
    /// </summary>
    public interface IDownloader
    {
        /// <summary>
        /// Download File from TIS web server.
        /// </summary>
        /// <param name="url"> Complete URL of the file to be downloaded from TIS web Server</param>
        void DownloadFile(string url);

        /// <summary>
        /// Event which will raised once file download is finished or failed.
        /// </summary>
        event EventHandler<DownloadFileEventArgs> OnFileDownloaded;        
    }

}
