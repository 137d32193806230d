// Stand-in for CefSharp.WinForms.ChromiumWebBrowser (Chromium's browser control). It has no
// renderer and no script engine: a load fetches the address over HTTP in the background, keeps
// the body as the page source and its <title> as Title, paints the title and the text of the
// page, then raises FrameLoadEnd. A failed load leaves the source of an empty page. A response
// that is a download goes to the DownloadHandler instead.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        private const string EmptyHtml = "<html><head></head><body></body></html>";
        private readonly List<string> _history = new List<string>();
        private volatile string _source = EmptyHtml;
        private CancellationTokenSource _loading;

        public ChromiumWebBrowser(string address)
        {
            Address = address;
            Title = address;
            Dock = DockStyle.Fill;
            BackColor = Color.White;

            // Like Chromium, the browser starts after the caller has set it up and the UI thread
            // is free again: then it tells it is initialized and loads the address. This browser's
            // UI thread is the one that creates it (a pop-up request is made there too).
            var start = new System.Windows.Forms.Timer { Interval = 1 };
            start.Tick += (sender, e) =>
            {
                start.Dispose();
                IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
                Load(Address);
            };
            start.Start();
        }

        public event EventHandler IsBrowserInitializedChanged;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address { get; private set; }

        public string Title { get; private set; }

        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public IRequestHandler RequestHandler { get; set; }

        public IJsDialogHandler JsDialogHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public void Load(string url)
        {
            Navigate(url, true);
        }

        public void Reload()
        {
            Navigate(Address, false);
        }

        public void Back()
        {
            string previous;
            lock (_history)
            {
                if (_history.Count < 2)
                    return;
                _history.RemoveAt(_history.Count - 1);
                previous = _history[_history.Count - 1];
            }
            Navigate(previous, false);
        }

        public void Stop()
        {
            Interlocked.Exchange(ref _loading, null)?.Cancel();
        }

        public Task<string> GetSourceAsync()
        {
            return Task.FromResult(_source);
        }

        private void Navigate(string url, bool addToHistory)
        {
            var loading = new CancellationTokenSource();
            Interlocked.Exchange(ref _loading, loading)?.Cancel();
            Task.Run(() => Fetch(url, addToHistory, loading.Token));
        }

        /// <summary>
        /// Like Chromium, the address and the history change when a page is shown, not for a
        /// download.
        /// </summary>
        private void Fetch(string url, bool addToHistory, CancellationToken token)
        {
            string html;
            try
            {
                using (var response = (HttpWebResponse)WebRequest.Create(url).GetResponse())
                {
                    string disposition = response.Headers["Content-Disposition"] ?? "";
                    if (disposition.StartsWith("attachment", StringComparison.OrdinalIgnoreCase)
                        || response.ContentType.StartsWith("application/octet-stream", StringComparison.OrdinalIgnoreCase))
                    {
                        Download(response, disposition);
                        return;
                    }
                    using (var reader = new StreamReader(response.GetResponseStream()))
                        html = reader.ReadToEnd();
                    url = response.ResponseUri.ToString();
                }
            }
            catch (Exception)
            {
                html = EmptyHtml;
            }
            // Like Chromium, a closed (disposed) browser shows nothing more and raises no events.
            if (token.IsCancellationRequested || IsDisposed)
                return;

            if (addToHistory)
                lock (_history)
                    _history.Add(url);
            Address = url;
            Match title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Title = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : url;
            _source = html;
            if (IsHandleCreated)
                BeginInvoke((MethodInvoker)Invalidate);

            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(true));
        }

        private void Download(HttpWebResponse response, string disposition)
        {
            Match name = Regex.Match(disposition, "filename=\"?([^\";]+)");
            var item = new DownloadItem
            {
                SuggestedFileName = name.Success ? name.Groups[1].Value : Path.GetFileName(response.ResponseUri.LocalPath)
            };
            var content = new MemoryStream();
            response.GetResponseStream().CopyTo(content);

            DownloadHandler?.OnBeforeDownload(item, new SaveCallback(content.ToArray()));
        }

        private class SaveCallback : IBeforeDownloadCallback
        {
            private readonly byte[] _content;

            public SaveCallback(byte[] content)
            {
                _content = content;
            }

            public void Continue(string downloadPath)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(downloadPath));
                File.WriteAllBytes(downloadPath, _content);
            }
        }

        /// <summary>Shows the title and the text of the page, without its markup.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = Regex.Replace(_source, "<(head|script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", " ")), "\\s+", " ").Trim();
            using (var bold = new Font(Font, FontStyle.Bold))
                e.Graphics.DrawString(Title, bold, Brushes.Black, 8, 8);
            e.Graphics.DrawString(text, Font, Brushes.Black, new RectangleF(8, 32, Width - 16, Height - 40));
        }
    }
}
