using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using CefSharp;
using JalvaTec.Core.Globalization;
using JalvaTec.tormeTro.Server.Tool.MPSDesktop.Utils;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop
{
    /// <summary>
    /// Main Window partial class for constructors
    /// </summary>
    public partial class Main : Form
    {
        /// <summary>
        /// Title of the home tab page
        /// </summary>
        private static readonly string _homeTabPageName = "tormeTro - MPS";

        /// <summary>
        /// Html of a page that could not be loaded
        /// </summary>
        private static readonly string _emptyHtml = "<html><head></head><body></body></html>";

        /// <summary>
        /// Tag that has the version
        /// </summary>
        private static readonly string _MPSDesktopVersionTagOpen = "<mpsdesktopversion>"; 
        private static readonly string _MPSDesktopVersionTagClose = "</mpsdesktopversion>"; 

        /// <summary>
        /// Tag that has block version
        /// </summary>
        private static readonly string _MPSDesktopBlockTagOpen = "<mpsdesktopblockversion>"; 
        private static readonly string _MPSDesktopBlockTagClose = "</mpsdesktopblockversion>"; 

        /// <summary>
        /// Main Constructor 
        /// </summary>
        public Main()
        {
            InitializeComponent();
            InitializeChromium();
        }

        /// <summary>
        /// Call this method in the constructor of your Form
        /// </summary>
        public void InitializeChromium()
        {
            var settings = new CefSettings();

            // Cef.Initialize must run before the first ChromiumWebBrowser is created below.
            Cef.Initialize(settings);
            
            // ChromiumWebBrowserStarting makes a failed first load open the address dialog instead
            // of reloading.
            _mainChromeWebBrowser = new ChromiumWebBrowserMPS(_url, on_PopUpRequest) { VerifyVersion = true, ChromiumWebBrowserStarting = true };

            CreateTab(_mainChromeWebBrowser);

            // The logo covers the browser until an MPS page loads and RemoveChromeBrowserControls
            // takes it away.
            AddNewPictureBoxToChromeBrowser(_mainChromeWebBrowser, tormeTroPictureBox);

            configurationToolStripMenuItem.Text = ResourceHelper.GetString("GPVConfiguration");
        }

        /// <summary>
        /// Create the Tab to store yours browsers
        /// </summary>
        private void CreateTab(ChromiumWebBrowserMPS chromeBrowser)
        {
            var newChromeBrowserTab = new TabPage();

            // The loading title is replaced by the page title once a frame finishes loading.
            newChromeBrowserTab.Text = _loadingTabPageName;
            
            newChromeBrowserTab.ToolTipText = chromeBrowser.Address;

            newChromeBrowserTab.Controls.Add(chromeBrowser);

            //when you start a new chrome browser to take the focus
            chromeBrowser.IsBrowserInitializedChanged += (sender, e) =>
            chromeBrowserTabControl.InvokeThreadIfRequired(() => { chromeBrowserTabControl.SelectedIndex = chromeBrowserTabControl.TabPages.IndexOf(newChromeBrowserTab); });

            //when the page did charge it validates the address and the page
            chromeBrowser.FrameLoadEnd += (sender, e) => { on_LoadEndValidate(sender, e, newChromeBrowserTab); };

            //When download needs to open the new tab to show the label
            chromeBrowser.CreateDownloadHandlerEvent(newChromeBrowserTab, ChangeTheSelectedTab);

            //Add the new Tab
            chromeBrowserTabControl.InvokeThreadIfRequired(() => { chromeBrowserTabControl.TabPages.Add(newChromeBrowserTab); });
        }

        /// <summary>
        /// Add a new picture box
        /// </summary>
        private void AddNewPictureBoxToChromeBrowser(ChromiumWebBrowserMPS chromeBrowser, PictureBox oldPictureBox)
        {
            var newTabPictureBox = new PictureBox();

            // The appearance is copied into a new box because a control can only have one parent,
            // and the designer box must stay available as a template.
            oldPictureBox.InvokeThreadIfRequired(() =>
            {
                newTabPictureBox.Image = oldPictureBox.Image;
                newTabPictureBox.Dock = oldPictureBox.Dock;
                newTabPictureBox.SizeMode = oldPictureBox.SizeMode;
                newTabPictureBox.BackColor = oldPictureBox.BackColor;

                chromeBrowser.InvokeThreadIfRequired(() => { chromeBrowser.Controls.Add(newTabPictureBox); });
            });
        }

        /// <summary>
        /// Add a new loading control to the browser controls
        /// </summary>
        /// <param name="chromeBrowser"></param>
        public void AddNewLoadingPictureBoxToChromeBrowser(ChromiumWebBrowserMPS chromeBrowser)
        {
            var newTabPictureBox = new PictureBox();

            // The designer loading box is only a template. Each browser gets its own copy.
            torrelioLoadingPictureBox.InvokeThreadIfRequired(() => 
            {
                newTabPictureBox.Image = torrelioLoadingPictureBox.Image ;
                newTabPictureBox.Dock = torrelioLoadingPictureBox.Dock;
                newTabPictureBox.SizeMode = torrelioLoadingPictureBox.SizeMode;
                newTabPictureBox.BackColor = torrelioLoadingPictureBox.BackColor;

                chromeBrowser.InvokeThreadIfRequired(() => { chromeBrowser.Controls.Add(newTabPictureBox); });
            });
        }

        /// <summary>
        /// Change the Tab Focus when.
        /// If we are deleting the focus is going to the tab around 1 less position
        /// </summary>
        /// <param name="tabPage">The tab page to change</param>
        private void ChangeTheSelectedTab(TabPage tabPage)
        {
            chromeBrowserTabControl.InvokeThreadIfRequired(() =>
            {
                // Index 0 is the home tab. It is never disposed, and a close request on it reloads
                // the main browser.
                if (chromeBrowserTabControl.TabPages.IndexOf(tabPage) > 0)
                {
                    // In both branches the tab to the left becomes selected before the closed tab
                    // is disposed, e.g. closing tab 2 selects tab 1.
                    if (tabPage.Equals(chromeBrowserTabControl.SelectedTab))
                        chromeBrowserTabControl.SelectedIndex = chromeBrowserTabControl.TabPages.IndexOf(tabPage) - 1;
                    else
                        chromeBrowserTabControl.SelectedTab = chromeBrowserTabControl.TabPages[chromeBrowserTabControl.TabPages.IndexOf(tabPage) - 1];

                    // Guards against disposing a tab that the download handler or the close button
                    // already disposed.
                    if (!tabPage.IsDisposed)
                        tabPage.InvokeThreadIfRequired(() => { tabPage.Dispose(); });
                }
                else
                    _mainChromeWebBrowser.Reload();
            });
        }
        #region -- Validations --

        /// <summary>
        /// Open a new chrome browser tab if somebody asks
        /// </summary>
        /// <param name="url">URL to the right one</param>
        private void on_PopUpRequest(string url)
        {
            // Pop-ups reuse this handler, so a pop-up opened from a pop-up also gets its own tab.
            // They skip the version check and the starting phase.
            ChromiumWebBrowserMPS chromeBrowserPopUp = new ChromiumWebBrowserMPS(url, on_PopUpRequest);
            
            CreateTab(chromeBrowserPopUp);
        }

        /// <summary>
        /// Algimas validações que devem ser feitas depois que a página termine de carregar
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Arguments</param>
        /// <param name="tabPage">Tab Page that the chrome browser is there</param>
        private void on_LoadEndValidate(object sender, FrameLoadEndEventArgs e, TabPage tabPage)
        {
            ChromiumWebBrowserMPS chromeBrowser = (ChromiumWebBrowserMPS)sender;

            // The continuation may run off the UI thread, so the control changes inside go through
            // InvokeThreadIfRequired.
            chromeBrowser.GetSourceAsync().ContinueWith(taskHtml =>
            {
                var html = taskHtml.Result;

                //Ignore the redirect pages
                if (html != null && !html.Between("<title>","</title>").Contains("Redirect"))
                {
                    // An exact match with the empty document is how a failed load is recognised
                    // here.
                    if (html == _emptyHtml)
                    {
                        //The address is not valid open the configurations
                        if (chromeBrowser == _mainChromeWebBrowser)
                        {
                            // During the first load a failure means the configured address is
                            // wrong, so the user is asked for another one. Later failures reload
                            // the configured address, except for mailto links.
                            if (chromeBrowser.ChromiumWebBrowserStarting)
                            {
                                chromeBrowser.Stop();

                                OpenDialogInsertMPSProvider(chromeBrowser);
                            }
                            else if (!chromeBrowser.Address.Contains("mailto"))
                                chromeBrowser.Load(_url);
                        }
                        else //Authencition address or an external address
                        {
                            chromeBrowser.RemoveChromeBrowserControls();

                            AddNewPictureBoxToChromeBrowser(chromeBrowser, torrelio404PageNotFoundPictureBox);

                            //Create title of the tab page
                            tabPage.InvokeThreadIfRequired(() => { tabPage.Text = ResourceHelper.GetString("URLNotFound") + "    "; });
                        }
                    }
                    else //If the MPS is loaded we do it this
                    {
                        if (e.IsMainFrame)
                        {
                            //MPSDesktop analizes the version to block or not
                            if (!html.Contains(_MPSDesktopVersionTagOpen) && !chromeBrowser.Address.ToUpper().Contains("MPSREPORTS"))
                            {
                                //If it is not the starting page
                                if (!chromeBrowser.ChromiumWebBrowserStarting)
                                {
                                    // Only absolute http, https and mailto addresses are handed to
                                    // the system default handler. Mono cannot open an address
                                    // through the shell, so outside Windows it goes to xdg-open.
                                    if (IsExternalBrowserAddress(chromeBrowser.Address))
                                        if (Environment.OSVersion.Platform == PlatformID.Unix)
                                            System.Diagnostics.Process.Start("xdg-open", chromeBrowser.Address);
                                        else
                                            System.Diagnostics.Process.Start(chromeBrowser.Address);

                                    // A pop-up tab is closed. The home tab cannot be closed, so it
                                    // goes back instead.
                                    if (chromeBrowserTabControl.TabPages.IndexOf(tabPage) != 0)
                                        ChangeTheSelectedTab(tabPage);
                                    else
                                        chromeBrowser.Back();
                                }
                                else
                                    OpenDialogInsertMPSProvider(chromeBrowser);
                            }
                            else //The MPS page is loaded, remove the placeholder controls
                            {
                                // Ends the starting phase, so later failed loads reload the
                                // address instead of opening the address dialog.
                                chromeBrowser.ChromiumWebBrowserStarting = false;

                                chromeBrowser.RemoveChromeBrowserControls();
                            }
                        }
                        else if (html.Contains(_MPSDesktopVersionTagOpen) && html != _emptyHtml)//A frame of the MPS page is loaded
                            chromeBrowser.RemoveChromeBrowserControls();

                        // Runs for every non-empty page, main frame or not.
                        CreateTabPageTitle(tabPage, chromeBrowser.Title);

                        if (chromeBrowser.VerifyVersion && html.Contains(_MPSDesktopVersionTagOpen))
                        {
                            // Cleared before the check so the version prompt appears at most once
                            // per browser. Only the main browser is created with VerifyVersion
                            // set.
                            chromeBrowser.VerifyVersion = false;

                            VerifyMPSDesktopVersion(tabPage, html); 
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Checks that the address is a web or mail link that the default handler can open
        /// </summary>
        /// <param name="address">The address of the page</param>
        private static bool IsExternalBrowserAddress(string address)
        {
            Uri uri;

            return Uri.TryCreate(address, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// Create the Tab names with size verify
        /// </summary>
        /// <param name="tabPage">The tab that is going to name</param>
        /// <param name="text">The page title</param>
        private static void CreateTabPageTitle(TabPage tabPage, string text)
        {
            tabPage.InvokeThreadIfRequired(() =>
            {
                string title = string.Empty;

                // Titles over 20 characters are cut to 20 plus "...", e.g. a 25-character title
                // becomes 23 characters.
                if (text.Length > 20)
                    title = text.Substring(0, 20) + "...";
                else
                    title = text;

                //Else set Home Tab page 
                tabPage.Text = title != _homeTabPageName ? title + "    " : title;
            });
        }

        /// <summary>
        /// Validate if we need to block the application
        /// </summary>
        /// <param name="tabPage">The browser tab to block</param>
        /// <param name="html">The body html of the page</param>
        private void VerifyMPSDesktopVersion(TabPage tabPage, string html)
        {
            // Convert.ToInt32 gives 0 for a missing Version key and throws on a non-numeric value.
            int thisMPSDesktopVersion = Convert.ToInt32(ConfigurationManager.AppSettings["Version"]);
            int mpsMPSDesktopVersion = Convert.ToInt32(html.Between(_MPSDesktopVersionTagOpen, _MPSDesktopVersionTagClose));

            // Blocked when the server's block version is at or above this client's, e.g. block 5
            // and client 5 is blocked, while client 6 is only warned if the server advertises 7 or
            // more.
            if(Convert.ToInt32(html.Between(_MPSDesktopBlockTagOpen, _MPSDesktopBlockTagClose)) >= thisMPSDesktopVersion)
            {
                tabPage.InvokeThreadIfRequired(() => { tabPage.Controls.Clear(); });

                tabPage.InvokeThreadIfRequired(() => { tabPage.Controls.Add(tormeTroPictureBox); });

                this.InvokeThreadIfRequired(() => 
                {
                    MessageBox.Show(
                        this,
                        ResourceHelper.GetString("GPVMPSDesktopVersionBlocked") + "\n" + ResourceHelper.GetString("GPVMPSDesktopVersionAvailable"),
                        ResourceHelper.GetString("GPVUpdates"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                });
                
                Application.Exit();
            }
            else if (thisMPSDesktopVersion < mpsMPSDesktopVersion)
            {
                this.InvokeThreadIfRequired(() =>
                {
                    MessageBox.Show(
                    this,
                    ResourceHelper.GetString("GPVMPSDesktopVersionAvailable"),
                    ResourceHelper.GetString("GPVUpdates"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                });
            }
        }

        /// <summary>
        /// Open the configuration dialog to insert another address  
        /// </summary>
        /// <param name="chromeBrowser">The browser that need to be reloaded</param>
        private void OpenDialogInsertMPSProvider(ChromiumWebBrowserMPS chromeBrowser)
        {
            // While the flag is set, further failed-load events on this browser do not open
            // another dialog.
            if (!chromeBrowser.IsOpeningConfigurationDialog)
            {
                chromeBrowser.IsOpeningConfigurationDialog = true;

                // The stored address is emptied first, so cancelling with nothing entered leaves
                // _url empty and the application exits.
                ConfigurationManagerHelper.Add("MPSAddress", "");

                this.InvokeThreadIfRequired(() => 
                {
                    MessageBox.Show(
                        this,
                        ResourceHelper.GetString("GPVAddressIsInvalid"),
                        ResourceHelper.GetString("GPVWarning"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    // OK loads the new address. Cancel exits if no address is stored, otherwise it
                    // asks again.
                    if (new Configurations(chromeBrowser.Address, true).ShowDialog(this) == DialogResult.OK)
                        chromeBrowser.Load(_url);
                    else
                        if (string.IsNullOrEmpty(_url))
                            Application.Exit();
                        else
                            OpenDialogInsertMPSProvider(chromeBrowser);
                });

                chromeBrowser.IsOpeningConfigurationDialog = false;
            }
        }
        #endregion

        #region -- Events --

        /// <summary>
        /// Shortcut F5 to refresh the page
        /// </summary>
        private void on_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see F5 first. It always reloads the main browser, whichever
            // tab is selected.
            if (e.KeyCode == Keys.F5)
                _mainChromeWebBrowser.Reload();
        }

        /// <summary>
        /// Close the tabpages with that close button
        /// </summary>
        private void chromeBrowserTabControl_MouseClick(object sender, MouseEventArgs e)
        {
            int tabCount = chromeBrowserTabControl.TabPages.Count, width = 0;

            // With only the home tab there is nothing to close.
            if (tabCount == 1)
                return;

            Point pt = e.Location;
            // Starts at 1 because the home tab has no close button.
            for (int i = 1; i < tabCount; i++)
            {
                TabPage tp = chromeBrowserTabControl.TabPages[i];

                Rectangle tr = this.chromeBrowserTabControl.GetTabRect(i);

                width = tr.Width - _imgHitArea.X;

                // The 14x14 hit box sits 14 pixels left of the tab's right edge and 4 below its
                // top, e.g. a tab at X=100 with width 120 gives X 206 to 220.
                tr.Offset(width, _imgHitArea.Y);
                tr.Width = 14;
                tr.Height = 14;

                if (tr.Contains(pt))
                {
                    ChangeTheSelectedTab(tp);

                    return;
                }
            }
        }

        /// <summary>
        /// Draw the close image in the tab pages
        /// </summary>
        private void chromeBrowserTabControl_DrawItem(object sender, DrawItemEventArgs e)
        {
            Image imgClose = new Bitmap(_closeImage);

            Rectangle r = chromeBrowserTabControl.GetTabRect(e.Index);
            r.Offset(1, 1);
            
            SolidBrush s = new SolidBrush(Color.Black);
            
            e.Graphics.DrawString(chromeBrowserTabControl.TabPages[e.Index].Text, this.Font, s, new PointF(r.X, r.Y));
            
            // The close image is drawn on every tab except the home tab, matching the hit test in
            // the mouse-click handler.
            if(e.Index != 0)
                e.Graphics.DrawImage(imgClose, new Point(r.X + (r.Width - _imageLocation.X), _imageLocation.Y));

            s.Dispose();
            imgClose.Dispose();
        }

        /// <summary>
        /// Click on the configuration to open the configuration dialog
        /// </summary>
        private void configurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A restart rebuilds the main browser and tabs from the configuration.
            if (new Configurations(true).ShowDialog(this) == DialogResult.OK)
                Application.Restart();
        }
        #endregion

    }
}
