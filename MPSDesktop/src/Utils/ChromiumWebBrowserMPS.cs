/*
 * Extends the CefSharp WinForms browser so that each instance gets its own life-span, request and
 * JS dialog handlers as soon as it is built. Popup requests are forwarded to the supplied
 * callback. A download handler is attached separately for a given tab page. Every handler is
 * assigned through InvokeThreadIfRequired, so it is set on the control's thread, and any exception
 * during assignment is discarded.
 */
using System;
using System.Windows.Forms;
using CefSharp.WinForms;
using JalvaTec.tormeTro.Server.Tool.MPSDesktop.Handlers;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop.Utils
{
    public class ChromiumWebBrowserMPS : ChromiumWebBrowser
    {
        /// <summary>
        /// The field is read only when CreateLifeSpanHandler subscribes it, so assigning a new
        /// delegate afterwards does not change the popup handler already in place.
        /// </summary>
        public Action<string> OnPopUpRequest;

        public bool VerifyVersion { get; set; }

        public bool ChromiumWebBrowserStarting { get; set; }

        public bool IsOpeningConfigurationDialog { get; set; }

        public ChromiumWebBrowserMPS(string address, Action<string> onPopUpRequest) : base(address)
        {
            OnPopUpRequest = onPopUpRequest;
            CreateLifeSpanHandler();
            CreateRequestHandler();
            CreateJsDialogHandler();
        }

        public void CreateLifeSpanHandler()
        {
            this.InvokeThreadIfRequired(() =>
            {
                var lifeSpanHandler = new LifeSpanHandler();
                lifeSpanHandler.PopupRequest += OnPopUpRequest;
                LifeSpanHandler = lifeSpanHandler;
            });
        }

        public void CreateRequestHandler()
        {
            this.InvokeThreadIfRequired(() =>
            {
                RequestHandler = new RequestHandler();
            });
        }

        public void CreateJsDialogHandler()
        {
            this.InvokeThreadIfRequired(() =>
            {
                JsDialogHandler = new JsDialogHandler();
            });
        }

        public void CreateDownloadHandlerEvent(TabPage tabPage, Action<TabPage> changeTheSelectedTab)
        {
            this.InvokeThreadIfRequired(() =>
            {
                var downloadHandler = new DownloadHandler();
                // The download event selects the captured tab page, and each call replaces any
                // earlier download handler.
                downloadHandler.TabPageDownloadEvent += () => changeTheSelectedTab(tabPage);
                DownloadHandler = downloadHandler;
            });
        }

        public void RemoveChromeBrowserControls()
        {
            this.InvokeThreadIfRequired(() =>
            {
                Controls.Clear();
            });
        }
    }
}
