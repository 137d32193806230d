// Stand-in for CefSharp's handler interfaces and the event arguments the browser control hands
// to its callers. Only the members the program uses.
namespace CefSharp
{
    public class FrameLoadEndEventArgs : System.EventArgs
    {
        public FrameLoadEndEventArgs(bool isMainFrame)
        {
            IsMainFrame = isMainFrame;
        }

        public bool IsMainFrame { get; private set; }
    }

    /// <summary>
    /// A page asking for a new window (window.open, target="_blank") reaches OnBeforePopup.
    /// Returning true means the handler took it and the browser opens no window of its own.
    /// </summary>
    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(string targetUrl);
    }

    public interface IRequestHandler
    {
    }

    public interface IJsDialogHandler
    {
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    public interface IBeforeDownloadCallback
    {
        /// <summary>Saves the download at the given path.</summary>
        void Continue(string downloadPath);
    }

    /// <summary>
    /// A response that is a download reaches OnBeforeDownload; the handler picks the path through
    /// the callback.
    /// </summary>
    public interface IDownloadHandler
    {
        void OnBeforeDownload(DownloadItem downloadItem, IBeforeDownloadCallback callback);
    }
}
