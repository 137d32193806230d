namespace JalvaTec.tormeTro.Server.Tool.MPSDesktop
{
    partial class Configurations
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Configurations));
            this.groupBoxMPSAddresses = new System.Windows.Forms.GroupBox();
            this.txtAnother = new System.Windows.Forms.TextBox();
            this.rbtMpsAnother = new System.Windows.Forms.RadioButton();
            this.rbtMpsEu = new System.Windows.Forms.RadioButton();
            this.rbtMpsUs = new System.Windows.Forms.RadioButton();
            this.rbtMpsBr = new System.Windows.Forms.RadioButton();
            this.btnSave = new System.Windows.Forms.Button();
            this.panelChromeBrowserPage = new System.Windows.Forms.Panel();
            this.labelResult = new System.Windows.Forms.Label();
            this.groupBoxMPSAddresses.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMPSAddresses
            // 
            this.groupBoxMPSAddresses.Controls.Add(this.txtAnother);
            this.groupBoxMPSAddresses.Controls.Add(this.rbtMpsAnother);
            this.groupBoxMPSAddresses.Controls.Add(this.rbtMpsEu);
            this.groupBoxMPSAddresses.Controls.Add(this.rbtMpsUs);
            this.groupBoxMPSAddresses.Controls.Add(this.rbtMpsBr);
            this.groupBoxMPSAddresses.Location = new System.Drawing.Point(4, 12);
            this.groupBoxMPSAddresses.Name = "groupBoxMPSAddresses";
            this.groupBoxMPSAddresses.Size = new System.Drawing.Size(278, 130);
            this.groupBoxMPSAddresses.TabIndex = 7;
            this.groupBoxMPSAddresses.TabStop = false;
            this.groupBoxMPSAddresses.Text = "MPS Address";
            // 
            // txtAnother
            // 
            this.txtAnother.Enabled = false;
            this.txtAnother.Location = new System.Drawing.Point(82, 102);
            this.txtAnother.Name = "txtAnother";
            this.txtAnother.Size = new System.Drawing.Size(190, 22);
            this.txtAnother.TabIndex = 13;
            this.txtAnother.TextChanged += new System.EventHandler(this.txtAnother_TextChanged);
            // 
            // rbtMpsAnother
            // 
            this.rbtMpsAnother.AutoSize = true;
            this.rbtMpsAnother.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtMpsAnother.Location = new System.Drawing.Point(20, 102);
            this.rbtMpsAnother.Name = "rbtMpsAnother";
            this.rbtMpsAnother.Size = new System.Drawing.Size(58, 20);
            this.rbtMpsAnother.TabIndex = 12;
            this.rbtMpsAnother.Text = "Outro";
            this.rbtMpsAnother.UseVisualStyleBackColor = true;
            this.rbtMpsAnother.CheckedChanged += new System.EventHandler(this.rbtMpsAnother_CheckedChanged);
            // 
            // rbtMpsEu
            // 
            this.rbtMpsEu.AutoSize = true;
            this.rbtMpsEu.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtMpsEu.Location = new System.Drawing.Point(20, 76);
            this.rbtMpsEu.Name = "rbtMpsEu";
            this.rbtMpsEu.Size = new System.Drawing.Size(194, 20);
            this.rbtMpsEu.TabIndex = 10;
            this.rbtMpsEu.Text = "https://mps-eu.printhub.example/";
            this.rbtMpsEu.UseVisualStyleBackColor = true;
            // 
            // rbtMpsUs
            // 
            this.rbtMpsUs.AutoSize = true;
            this.rbtMpsUs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtMpsUs.Location = new System.Drawing.Point(20, 50);
            this.rbtMpsUs.Name = "rbtMpsUs";
            this.rbtMpsUs.Size = new System.Drawing.Size(193, 20);
            this.rbtMpsUs.TabIndex = 9;
            this.rbtMpsUs.Text = "https://mps-us.printhub.example/";
            this.rbtMpsUs.UseVisualStyleBackColor = true;
            // 
            // rbtMpsBr
            // 
            this.rbtMpsBr.AutoSize = true;
            this.rbtMpsBr.Checked = true;
            this.rbtMpsBr.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbtMpsBr.Location = new System.Drawing.Point(20, 24);
            this.rbtMpsBr.Name = "rbtMpsBr";
            this.rbtMpsBr.Size = new System.Drawing.Size(175, 20);
            this.rbtMpsBr.TabIndex = 8;
            this.rbtMpsBr.TabStop = true;
            this.rbtMpsBr.Text = "https://mps.printhub.example/";
            this.rbtMpsBr.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(204, 148);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(78, 23);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "Salvar";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // panelChromeBrowserPage
            // 
            this.panelChromeBrowserPage.Location = new System.Drawing.Point(299, 12);
            this.panelChromeBrowserPage.Name = "panelChromeBrowserPage";
            this.panelChromeBrowserPage.Size = new System.Drawing.Size(200, 100);
            this.panelChromeBrowserPage.TabIndex = 9;
            // 
            // labelResult
            // 
            this.labelResult.Location = new System.Drawing.Point(4, 145);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(195, 39);
            this.labelResult.TabIndex = 10;
            // 
            // Configurations
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(286, 187);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.panelChromeBrowserPage);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.groupBoxMPSAddresses);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Configurations";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configurações";
            this.groupBoxMPSAddresses.ResumeLayout(false);
            this.groupBoxMPSAddresses.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBoxMPSAddresses;
        private System.Windows.Forms.TextBox txtAnother;
        private System.Windows.Forms.RadioButton rbtMpsAnother;
        private System.Windows.Forms.RadioButton rbtMpsEu;
        private System.Windows.Forms.RadioButton rbtMpsUs;
        private System.Windows.Forms.RadioButton rbtMpsBr;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Panel panelChromeBrowserPage;
        private System.Windows.Forms.Label labelResult;
    }
}
