using System;
using System.IO;
using CefSharp;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Handlers
{
    /// <summary>
    /// Saves each download in the user's downloads folder without asking, then raises
    /// TabPageDownloadEvent
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public event Action TabPageDownloadEvent;

        public void OnBeforeDownload(DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            string downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

            callback.Continue(Path.Combine(downloads, downloadItem.SuggestedFileName));

            TabPageDownloadEvent?.Invoke();
        }
    }
}
