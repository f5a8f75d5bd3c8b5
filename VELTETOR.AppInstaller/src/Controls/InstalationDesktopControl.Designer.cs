namespace Installer.Controls
{
    partial class InstalationDesktopControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstalationDesktopControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            lblInstalPath = new System.Windows.Forms.Label();
            richTextBoxLog = new System.Windows.Forms.RichTextBox();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            lblTitle = new System.Windows.Forms.Label();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            lblWelcomeText = new System.Windows.Forms.RichTextBox();
            checkBox1 = new System.Windows.Forms.CheckBox();
            btnCopyLogText = new System.Windows.Forms.Button();
            lblOK = new System.Windows.Forms.Label();
            lblError = new System.Windows.Forms.Label();
            btn_selectIISSitePath = new System.Windows.Forms.Button();
            txtInstalPath = new System.Windows.Forms.TextBox();
            btnInstall = new System.Windows.Forms.Button();
            btnUninstall = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(lblInstalPath, 0, 1);
            tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 8);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(checkBox1, 0, 7);
            tableLayoutPanel1.Controls.Add(btnCopyLogText, 4, 7);
            tableLayoutPanel1.Controls.Add(lblOK, 0, 5);
            tableLayoutPanel1.Controls.Add(lblError, 0, 6);
            tableLayoutPanel1.Controls.Add(btn_selectIISSitePath, 4, 1);
            tableLayoutPanel1.Controls.Add(txtInstalPath, 1, 1);
            tableLayoutPanel1.Controls.Add(btnInstall, 0, 2);
            tableLayoutPanel1.Controls.Add(btnUninstall, 0, 3);
            tableLayoutPanel1.Controls.Add(btnCancel, 0, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lblInstalPath
            // 
            resources.ApplyResources(lblInstalPath, "lblInstalPath");
            lblInstalPath.Name = "lblInstalPath";
            toolTip1.SetToolTip(lblInstalPath, resources.GetString("lblInstalPath.ToolTip"));
            // 
            // richTextBoxLog
            // 
            tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 5);
            resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
            richTextBoxLog.Name = "richTextBoxLog";
            richTextBoxLog.ReadOnly = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 7);
            tableLayoutPanel2.Controls.Add(lblTitle, 0, 0);
            tableLayoutPanel2.Controls.Add(logoPictureBox, 1, 0);
            tableLayoutPanel2.Controls.Add(lblWelcomeText, 0, 1);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // logoPictureBox
            // 
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
            logoPictureBox.Image = Installer.Properties.Resources.Install;
            logoPictureBox.Name = "logoPictureBox";
            tableLayoutPanel2.SetRowSpan(logoPictureBox, 2);
            logoPictureBox.TabStop = false;
            // 
            // lblWelcomeText
            // 
            resources.ApplyResources(lblWelcomeText, "lblWelcomeText");
            lblWelcomeText.BackColor = System.Drawing.SystemColors.Control;
            lblWelcomeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            lblWelcomeText.Name = "lblWelcomeText";
            lblWelcomeText.ReadOnly = true;
            tableLayoutPanel2.SetRowSpan(lblWelcomeText, 2);
            // 
            // checkBox1
            // 
            resources.ApplyResources(checkBox1, "checkBox1");
            checkBox1.Name = "checkBox1";
            checkBox1.UseVisualStyleBackColor = true;
            checkBox1.CheckedChanged += CheckBox1_CheckedChanged;
            // 
            // btnCopyLogText
            // 
            resources.ApplyResources(btnCopyLogText, "btnCopyLogText");
            btnCopyLogText.Name = "btnCopyLogText";
            btnCopyLogText.UseVisualStyleBackColor = true;
            btnCopyLogText.Click += BtnCopyLogText_Click;
            // 
            // lblOK
            // 
            resources.ApplyResources(lblOK, "lblOK");
            tableLayoutPanel1.SetColumnSpan(lblOK, 5);
            lblOK.ForeColor = System.Drawing.Color.ForestGreen;
            lblOK.Name = "lblOK";
            // 
            // lblError
            // 
            resources.ApplyResources(lblError, "lblError");
            tableLayoutPanel1.SetColumnSpan(lblError, 5);
            lblError.ForeColor = System.Drawing.Color.Firebrick;
            lblError.Name = "lblError";
            // 
            // btn_selectIISSitePath
            // 
            resources.ApplyResources(btn_selectIISSitePath, "btn_selectIISSitePath");
            btn_selectIISSitePath.Name = "btn_selectIISSitePath";
            toolTip1.SetToolTip(btn_selectIISSitePath, resources.GetString("btn_selectIISSitePath.ToolTip"));
            btn_selectIISSitePath.UseVisualStyleBackColor = true;
            btn_selectIISSitePath.Click += Btn_selectIISSitePath_Click;
            // 
            // txtInstalPath
            // 
            tableLayoutPanel1.SetColumnSpan(txtInstalPath, 3);
            resources.ApplyResources(txtInstalPath, "txtInstalPath");
            txtInstalPath.Name = "txtInstalPath";
            // 
            // btnInstall
            // 
            resources.ApplyResources(btnInstall, "btnInstall");
            tableLayoutPanel1.SetColumnSpan(btnInstall, 5);
            btnInstall.Name = "btnInstall";
            btnInstall.UseVisualStyleBackColor = true;
            btnInstall.Click += BtnInstall_Click;
            // 
            // btnUninstall
            // 
            resources.ApplyResources(btnUninstall, "btnUninstall");
            tableLayoutPanel1.SetColumnSpan(btnUninstall, 5);
            btnUninstall.Name = "btnUninstall";
            btnUninstall.UseVisualStyleBackColor = true;
            btnUninstall.Click += BtnUninstall_Click;
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            tableLayoutPanel1.SetColumnSpan(btnCancel, 5);
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += BtnCancel_Click;
            // 
            // toolTip1
            // 
            toolTip1.IsBalloon = true;
            // 
            // InstalationDesktopControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "InstalationDesktopControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.Button btnInstall;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button btnCopyLogText;
        private System.Windows.Forms.RichTextBox richTextBoxLog;
        private System.Windows.Forms.Label lblOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblInstalPath;
        private System.Windows.Forms.TextBox txtInstalPath;
        private System.Windows.Forms.Button btn_selectIISSitePath;
        private System.Windows.Forms.Button btnUninstall;
    }
}
