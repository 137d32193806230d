using System;
using CefSharp;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Handlers
{
    /// <summary>
    /// Hands a page's request for a new window to PopupRequest, which opens it in a tab, instead
    /// of letting the browser open a window of its own
    /// </summary>
    public class LifeSpanHandler : ILifeSpanHandler
    {
        public event Action<string> PopupRequest;

        public bool OnBeforePopup(string targetUrl)
        {
            PopupRequest?.Invoke(targetUrl);

            return true;
        }
    }
}
