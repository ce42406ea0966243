/*
 * Downloads a file from a URL into the local application data folder and reports the outcome
 * through OnFileDownloaded. DownloadFile first removes any file at APIHelper.FIRMWARE_FILE_PATH,
 * then starts an asynchronous download; Completed raises the event with true or false when it
 * finishes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using TachoGraphApp.AppEventsModel;
using TachoGraphApp.DependencyInterfaces;

namespace TachoGraphApp.API
{
    public class FileDownloaderAPI : IDownloader
    {
        public event EventHandler<DownloadFileEventArgs> OnFileDownloaded;

        public void DownloadFile(string url)
        {
            FileInfo fileInfo = new FileInfo(APIHelper.FIRMWARE_FILE_PATH);
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }
            try
            {
                WebClient webClient = new WebClient();
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed);
                // The saved name is the URL's last path segment, so "…/fw/update.bin" becomes
                // update.bin under local application data.
                string localPath = Path.Combine(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), Path.GetFileName(url)));
                webClient.DownloadFileAsync(new Uri(url), localPath);
            }
            catch (Exception) {
                // An invalid URL or a failed start reports false at once, and Completed never
                // runs.
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadFileEventArgs(false));
                }
            }
           
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // A download that fails after starting arrives here with Error set.
            if (e.Error != null)
            {
                if (OnFileDownloaded != null)
                {
                    OnFileDownloaded(this, new DownloadFileEventArgs(false));
                }
            }
            else if (OnFileDownloaded != null)
            {
                OnFileDownloaded(this, new DownloadFileEventArgs(true));
            }
        }
    }

}
