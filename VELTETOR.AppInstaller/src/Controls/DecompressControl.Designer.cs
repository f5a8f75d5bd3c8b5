namespace Installer.Controls
{
    partial class DecompressControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DecompressControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            btnLanguageCs = new System.Windows.Forms.Button();
            btnLanguageEn = new System.Windows.Forms.Button();
            lblTitle = new System.Windows.Forms.Label();
            lblWelcomeText = new System.Windows.Forms.RichTextBox();
            btnDecompress = new System.Windows.Forms.Button();
            lblOK = new System.Windows.Forms.Label();
            lblError = new System.Windows.Forms.Label();
            richTextBoxLog = new System.Windows.Forms.RichTextBox();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(logoPictureBox, 1, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 2, 0);
            tableLayoutPanel1.Controls.Add(lblTitle, 0, 1);
            tableLayoutPanel1.Controls.Add(lblWelcomeText, 0, 2);
            tableLayoutPanel1.Controls.Add(btnDecompress, 0, 3);
            tableLayoutPanel1.Controls.Add(lblOK, 0, 4);
            tableLayoutPanel1.Controls.Add(lblError, 0, 5);
            tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 6);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // logoPictureBox
            // 
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
            logoPictureBox.Image = Installer.Properties.Resources.Decompress;
            logoPictureBox.TabStop = false;
            logoPictureBox.Name = "logoPictureBox";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(btnLanguageCs, 0, 0);
            tableLayoutPanel2.Controls.Add(btnLanguageEn, 1, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // btnLanguageCs
            // 
            resources.ApplyResources(btnLanguageCs, "btnLanguageCs");
            btnLanguageCs.BackColor = System.Drawing.Color.Transparent;
            btnLanguageCs.FlatAppearance.BorderSize = 0;
            btnLanguageCs.Image = Installer.Properties.Resources.CzechRepublic;
            btnLanguageCs.Name = "btnLanguageCs";
            btnLanguageCs.UseVisualStyleBackColor = false;
            btnLanguageCs.Click += BtnLanguageCs_Click;
            // 
            // btnLanguageEn
            // 
            resources.ApplyResources(btnLanguageEn, "btnLanguageEn");
            btnLanguageEn.BackColor = System.Drawing.Color.Transparent;
            btnLanguageEn.FlatAppearance.BorderSize = 0;
            btnLanguageEn.Image = Installer.Properties.Resources.UnitedStates;
            btnLanguageEn.Name = "btnLanguageEn";
            btnLanguageEn.UseVisualStyleBackColor = false;
            btnLanguageEn.Click += BtnLanguageEn_Click;
            // 
            // lblTitle
            // 
            tableLayoutPanel1.SetColumnSpan(lblTitle, 3);
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // lblWelcomeText
            // 
            tableLayoutPanel1.SetColumnSpan(lblWelcomeText, 3);
            resources.ApplyResources(lblWelcomeText, "lblWelcomeText");
            lblWelcomeText.BackColor = System.Drawing.SystemColors.Control;
            lblWelcomeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            lblWelcomeText.ReadOnly = true;
            lblWelcomeText.Name = "lblWelcomeText";
            // 
            // btnDecompress
            // 
            tableLayoutPanel1.SetColumnSpan(btnDecompress, 3);
            resources.ApplyResources(btnDecompress, "btnDecompress");
            btnDecompress.Name = "btnDecompress";
            btnDecompress.UseVisualStyleBackColor = true;
            btnDecompress.Click += BtnDecompress_Click;
            // 
            // lblOK
            // 
            tableLayoutPanel1.SetColumnSpan(lblOK, 3);
            resources.ApplyResources(lblOK, "lblOK");
            lblOK.ForeColor = System.Drawing.Color.ForestGreen;
            lblOK.Name = "lblOK";
            // 
            // lblError
            // 
            tableLayoutPanel1.SetColumnSpan(lblError, 3);
            resources.ApplyResources(lblError, "lblError");
            lblError.ForeColor = System.Drawing.Color.Firebrick;
            lblError.Name = "lblError";
            // 
            // richTextBoxLog
            // 
            tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 3);
            resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
            richTextBoxLog.ReadOnly = true;
            richTextBoxLog.Name = "richTextBoxLog";
            // 
            // DecompressControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "DecompressControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button btnLanguageCs;
        private System.Windows.Forms.Button btnLanguageEn;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.Button btnDecompress;
        private System.Windows.Forms.Label lblOK;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.RichTextBox richTextBoxLog;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
