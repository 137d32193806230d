/*
 * Lets the user choose a server address, either one of the preset radio buttons or a typed "other"
 * address, and saves it only once the page at that address loads in an embedded Chromium browser
 * and its source contains a `<mpsdesktopversion>` tag. The constructors build the controls and
 * select the option matching the stored "MPSAddress" setting. btnSave_Click starts or repeats the
 * page load. on_FrameLoadEnd finishes off the UI thread: it either saves the address and closes
 * the dialog with OK, or marks the address invalid and re-enables the controls. When the dialog
 * was not opened from the settings menu, a failure also drops the browser and kills the CefSharp
 * subprocesses started since it was created. _provider, _chromeBrowser and
 * _otherBrowserSubProcesses carry state between these steps.
 */
using CefSharp;
using CefSharp.WinForms;
using JalvaTec.Core.Globalization;
using JalvaTec.tormeTro.Server.Tool.MPSDesktop.Utils;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop
{
    public partial class Configurations : Form
    {
        /// <summary>
        /// Written as the "Version" setting only when no such setting exists yet.
        /// </summary>
        private static readonly int _version = 2;
        private ChromiumWebBrowser _chromeBrowser;
        /// <summary>
        /// Ids of the CefSharp subprocesses that were running before this dialog created its
        /// browser; they are spared when a failed check kills subprocesses.
        /// </summary>
        private int[] _otherBrowserSubProcesses;
        /// <summary>
        /// When true, a failed check keeps the browser and its subprocesses alive for the next try.
        /// </summary>
        private bool _isFromSettingsMenu;
        /// <summary>
        /// Starts as the stored address, then becomes the address being checked; on success it is
        /// saved as "MPSAddress".
        /// </summary>
        private string _provider;

        public Configurations(bool isFromSettingsMenu = false)
        {
            InitializeComponent();
            _isFromSettingsMenu = isFromSettingsMenu;
            VerifySettingsOnInitialize();
            SetLocalizedTexts();
        }

        /// <summary>
        /// Opens with the "other" option holding the given address, shown in red when isError is
        /// set. In this constructor _isFromSettingsMenu stays false.
        /// </summary>
        public Configurations(string address, bool isError)
        {
            InitializeComponent();
            VerifySettingsOnInitialize();
            SetLocalizedTexts();
            InitializeWithAddressChecked(address, isError);
        }

        private void InitializeWithAddressChecked(string address, bool isError)
        {
            // Checking this button raises rbtMpsAnother_CheckedChanged, which clears the text box,
            // so the address must be assigned afterwards.
            rbtMpsAnother.Checked = true;
            txtAnother.Text = address;
            if (isError)
                txtAnother.ForeColor = Color.Red;
        }

        private void SetLocalizedTexts()
        {
            Text = ResourceHelper.GetString("GPVConfiguration");
            groupBoxMPSAddresses.Text = ResourceHelper.GetString("GPVMPSAddress");
            rbtMpsAnother.Text = ResourceHelper.GetString("GPVOther");
            btnSave.Text = ResourceHelper.GetString("GPVSave");
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            var checkedButton = groupBoxMPSAddresses
                .Controls
                .OfType<RadioButton>()
                .SingleOrDefault(r => r.Checked);

            // A preset button's label is the address itself, so its Text is used directly; only
            // the "other" option reads the text box.
            if (checkedButton == rbtMpsAnother)
                _provider = txtAnother.Text;
            else
                _provider = checkedButton.Text;

            // An empty address stops here, before any control is disabled.
            if (string.IsNullOrEmpty(_provider))
            {
                labelResult.Text = ResourceHelper.GetString("GPVWhiteSpaceError");
                labelResult.ForeColor = Color.Red;
                return;
            }

            // These controls stay disabled until on_FrameLoadEnd re-enables them after a failed
            // check; on success the dialog closes instead.
            btnSave.Enabled = false;
            labelResult.Text = ResourceHelper.GetString("GPVLoading");
            labelResult.ForeColor = Color.Black;
            Cursor = Cursors.WaitCursor;
            groupBoxMPSAddresses.Enabled = false;

            // The browser is created once and reused, so FrameLoadEnd is subscribed only once. It is
            // created again only after a failed check killed its subprocesses.
            if (_chromeBrowser != null)
            {
                _chromeBrowser.Load(_provider);
            }
            else
            {
                // If the browser cannot be created, this is reported as missing dependencies and
                // the dialog closes.
                try
                {
                    // The subprocesses already running are not this dialog's.
                    _otherBrowserSubProcesses = Process.GetProcessesByName("CefSharp.BrowserSubProcess").Select(process => process.Id).ToArray();
                    _chromeBrowser = new ChromiumWebBrowser(_provider);
                    _chromeBrowser.FrameLoadEnd += on_FrameLoadEnd;
                    panelChromeBrowserPage.Controls.Add(_chromeBrowser);
                }
                catch
                {
                    MessageBox.Show(ResourceHelper.GetString("GPVDependenciesMissing"), ResourceHelper.GetString("GPVError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
            }
        }

        /// <summary>
        /// FrameLoadEnd can fire for every frame; only the main frame's page is checked. The
        /// continuation runs off the UI thread, so control updates go through InvokeThreadIfRequired.
        /// </summary>
        private void on_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (!e.IsMainFrame)
                return;

            ((ChromiumWebBrowser)sender)
                .GetSourceAsync()
                .ContinueWith((Task<string> taskHtml) =>
                {
                    // A source that could not be read counts as a page without the tag.
                    var html = taskHtml.Status == TaskStatus.RanToCompletion ? taskHtml.Result : null;

                    // The check only needs the tag to appear somewhere in the main frame's source.
                    if (html != null && html.Contains("<mpsdesktopversion>"))
                    {
                        labelResult.InvokeThreadIfRequired(() =>
                        {
                            labelResult.Text = ResourceHelper.GetString("GPVSuccess");
                            labelResult.ForeColor = Color.Green;
                        });
                        // Disposing the panel also disposes the browser hosted in it.
                        panelChromeBrowserPage.InvokeThreadIfRequired(() => panelChromeBrowserPage.Dispose());
                        ConfigurationManagerHelper.Add("MPSAddress", _provider);
                        // Setting DialogResult closes the form when it is shown modally.
                        this.InvokeThreadIfRequired(() => DialogResult = DialogResult.OK);
                    }
                    else
                    {
                        this.InvokeThreadIfRequired(() =>
                        {
                            // Its subprocesses are killed below, so a retry loads in a new browser.
                            if (!_isFromSettingsMenu)
                            {
                                _chromeBrowser.Dispose();
                                _chromeBrowser = null;
                            }
                            Cursor = Cursors.Default;
                            groupBoxMPSAddresses.Enabled = true;
                            btnSave.Enabled = true;
                        });

                        labelResult.InvokeThreadIfRequired(() =>
                        {
                            labelResult.Text = ResourceHelper.GetString("GPVAddressIsInvalid");
                            labelResult.ForeColor = Color.Red;
                        });

                        txtAnother.InvokeThreadIfRequired(() => txtAnother.ForeColor = Color.Red);
                        panelChromeBrowserPage.InvokeThreadIfRequired(() => panelChromeBrowserPage.Controls.Clear());

                        // This kills the subprocesses started since this dialog's browser was
                        // created; that browser was dropped above.
                        if (!_isFromSettingsMenu)
                        {
                            // The snapshot taken when the browser was created excludes older
                            // subprocesses. This query runs on the continuation thread, not the UI
                            // thread.
                            var allInstances = Process.GetProcessesByName("CefSharp.BrowserSubProcess").Where(process => !_otherBrowserSubProcesses.Contains(process.Id));

                            if (allInstances.Count() > 0)
                                allInstances.ToList().ForEach(process => process.Kill());
                        }

                        // None keeps the dialog open so the user can correct the address and save
                        // again.
                        this.InvokeThreadIfRequired(() => DialogResult = DialogResult.None);
                    }
                });
        }

        private void VerifySettingsOnInitialize()
        {
            _provider = ConfigurationManager.AppSettings["MPSAddress"];
            var version = ConfigurationManager.AppSettings["Version"];

            if (!string.IsNullOrEmpty(_provider))
            {
                if (rbtMpsBr.Text.Equals(_provider)) rbtMpsBr.Checked = true;
                else if (rbtMpsUs.Text.Equals(_provider)) rbtMpsUs.Checked = true;
                else if (rbtMpsEu.Text.Equals(_provider)) rbtMpsEu.Checked = true;
                else
                {
                    // Check first, then fill the text: the CheckedChanged handler clears the text
                    // box.
                    rbtMpsAnother.Checked = true;
                    txtAnother.Text = _provider;
                }
            }

            // An existing Version value is never overwritten.
            if (string.IsNullOrEmpty(version))
                ConfigurationManagerHelper.Add("Version", _version.ToString());
        }

        private void rbtMpsAnother_CheckedChanged(object sender, EventArgs e)
        {
            // The text is cleared both when the option is checked and when it is unchecked, so
            // switching to a preset address discards what was typed.
            txtAnother.ResetText();

            if (rbtMpsAnother.Checked)
                txtAnother.Enabled = true;
            else
                txtAnother.Enabled = false;
        }

        private void txtAnother_TextChanged(object sender, EventArgs e)
        {
            // Any edit removes the red marking left by a failed check or an error passed to the
            // constructor.
            if (txtAnother.ForeColor != Color.Black)
                txtAnother.ForeColor = Color.Black;
        }
    }
}
