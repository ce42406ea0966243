/*
 * Event data that reports whether a downloaded file was saved.
 */
using System;

namespace TachoGraphApp.AppEventsModel
{
    public class DownloadFileEventArgs : EventArgs
    {
        public bool FileSaved;

        public DownloadFileEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}
