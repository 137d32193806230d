using System.Windows.Forms;

namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop
{
    partial class Main
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.chromeBrowserTabControl = new System.Windows.Forms.TabControl();
            this.torrelioLoadingPictureBox = new System.Windows.Forms.PictureBox();
            this.torrelio404PageNotFoundPictureBox = new System.Windows.Forms.PictureBox();
            this.tormeTroPictureBox = new System.Windows.Forms.PictureBox();
            this.configurationMPSMenuStrip = new System.Windows.Forms.MenuStrip();
            this.configurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.torrelioLoadingPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.torrelio404PageNotFoundPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tormeTroPictureBox)).BeginInit();
            this.configurationMPSMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // chromeBrowserTabControl
            // 
            this.chromeBrowserTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chromeBrowserTabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.chromeBrowserTabControl.Location = new System.Drawing.Point(0, 24);
            this.chromeBrowserTabControl.Name = "chromeBrowserTabControl";
            this.chromeBrowserTabControl.SelectedIndex = 0;
            this.chromeBrowserTabControl.ShowToolTips = true;
            this.chromeBrowserTabControl.Size = new System.Drawing.Size(760, 520);
            this.chromeBrowserTabControl.TabIndex = 0;
            this.chromeBrowserTabControl.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.chromeBrowserTabControl_DrawItem);
            this.chromeBrowserTabControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chromeBrowserTabControl_MouseClick);
            // 
            // torrelioLoadingPictureBox
            // 
            this.torrelioLoadingPictureBox.BackColor = System.Drawing.Color.White;
            this.torrelioLoadingPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.torrelioLoadingPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("torrelioLoadingPictureBox.Image")));
            this.torrelioLoadingPictureBox.Location = new System.Drawing.Point(0, 0);
            this.torrelioLoadingPictureBox.Name = "torrelioLoadingPictureBox";
            this.torrelioLoadingPictureBox.Size = new System.Drawing.Size(800, 450);
            this.torrelioLoadingPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.torrelioLoadingPictureBox.TabIndex = 2;
            this.torrelioLoadingPictureBox.TabStop = false;
            // 
            // torrelio404PageNotFoundPictureBox
            // 
            this.torrelio404PageNotFoundPictureBox.BackColor = System.Drawing.Color.White;
            this.torrelio404PageNotFoundPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.torrelio404PageNotFoundPictureBox.Image = ((System.Drawing.Image)(JalvaTec.tormeTro.Server.Tool.MPSDesktop.Properties.Resources.error_404));
            this.torrelio404PageNotFoundPictureBox.Location = new System.Drawing.Point(0, 0);
            this.torrelio404PageNotFoundPictureBox.Name = "torrelio404PageNotFoundPictureBox";
            this.torrelio404PageNotFoundPictureBox.Size = new System.Drawing.Size(800, 450);
            this.torrelio404PageNotFoundPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.torrelio404PageNotFoundPictureBox.TabIndex = 2;
            this.torrelio404PageNotFoundPictureBox.TabStop = false;
            // 
            // tormeTroPictureBox
            // 
            this.tormeTroPictureBox.BackColor = System.Drawing.Color.White;
            this.tormeTroPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tormeTroPictureBox.Image = ((System.Drawing.Image)(JalvaTec.tormeTro.Server.Tool.MPSDesktop.Properties.Resources.tormeTro));
            this.tormeTroPictureBox.Location = new System.Drawing.Point(0, 0);
            this.tormeTroPictureBox.Name = "tormeTroPictureBox";
            this.tormeTroPictureBox.Size = new System.Drawing.Size(803, 544);
            this.tormeTroPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.tormeTroPictureBox.TabIndex = 0;
            this.tormeTroPictureBox.TabStop = false;
            // 
            // configurationMPSMenuStrip
            // 
            this.configurationMPSMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.configurationToolStripMenuItem});
            this.configurationMPSMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.configurationMPSMenuStrip.Name = "configurationMPSMenuStrip";
            this.configurationMPSMenuStrip.Size = new System.Drawing.Size(760, 24);
            this.configurationMPSMenuStrip.TabIndex = 1;
            this.configurationMPSMenuStrip.Text = "menuStrip1";
            // 
            // configurationToolStripMenuItem
            // 
            this.configurationToolStripMenuItem.Name = "configurationToolStripMenuItem";
            this.configurationToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.configurationToolStripMenuItem.Text = "Settings";
            this.configurationToolStripMenuItem.Click += new System.EventHandler(this.configurationToolStripMenuItem_Click);
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(760, 544);
            this.Controls.Add(this.chromeBrowserTabControl);
            this.Controls.Add(this.configurationMPSMenuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.configurationMPSMenuStrip;
            this.Name = "Main";
            this.Text = "tormeTro - MPS";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.on_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.torrelioLoadingPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.torrelio404PageNotFoundPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tormeTroPictureBox)).EndInit();
            this.configurationMPSMenuStrip.ResumeLayout(false);
            this.configurationMPSMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private Utils.ChromiumWebBrowserMPS _mainChromeWebBrowser;
        private TabControl chromeBrowserTabControl;
        public PictureBox torrelioLoadingPictureBox;
        private PictureBox torrelio404PageNotFoundPictureBox;
        private PictureBox tormeTroPictureBox;
        private MenuStrip configurationMPSMenuStrip;
        private ToolStripMenuItem configurationToolStripMenuItem;
    }
}
