namespace Installer.Controls
{
    partial class UnInstalationControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnInstalationControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            lblTitle = new System.Windows.Forms.Label();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            lblWelcomeText = new System.Windows.Forms.RichTextBox();
            btnUninstall = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            lblOK = new System.Windows.Forms.Label();
            lblError = new System.Windows.Forms.Label();
            checkBox1 = new System.Windows.Forms.CheckBox();
            btnCopyLogText = new System.Windows.Forms.Button();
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
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(btnUninstall, 0, 1);
            tableLayoutPanel1.Controls.Add(btnCancel, 0, 2);
            tableLayoutPanel1.Controls.Add(lblOK, 0, 3);
            tableLayoutPanel1.Controls.Add(lblError, 0, 4);
            tableLayoutPanel1.Controls.Add(checkBox1, 0, 5);
            tableLayoutPanel1.Controls.Add(btnCopyLogText, 2, 5);
            tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 6);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 3);
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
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
            tableLayoutPanel2.SetRowSpan(logoPictureBox, 2);
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
            logoPictureBox.Image = Installer.Properties.Resources.Uninstall;
            logoPictureBox.TabStop = false;
            logoPictureBox.Name = "logoPictureBox";
            // 
            // lblWelcomeText
            // 
            tableLayoutPanel2.SetRowSpan(lblWelcomeText, 2);
            resources.ApplyResources(lblWelcomeText, "lblWelcomeText");
            lblWelcomeText.BackColor = System.Drawing.SystemColors.Control;
            lblWelcomeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            lblWelcomeText.ReadOnly = true;
            lblWelcomeText.Name = "lblWelcomeText";
            // 
            // btnUninstall
            // 
            tableLayoutPanel1.SetColumnSpan(btnUninstall, 3);
            resources.ApplyResources(btnUninstall, "btnUninstall");
            btnUninstall.Name = "btnUninstall";
            btnUninstall.UseVisualStyleBackColor = true;
            btnUninstall.Click += BtnUninstall_Click;
            // 
            // btnCancel
            // 
            tableLayoutPanel1.SetColumnSpan(btnCancel, 3);
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += BtnCancel_Click;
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
            // richTextBoxLog
            // 
            tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 3);
            resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
            richTextBoxLog.ReadOnly = true;
            richTextBoxLog.Name = "richTextBoxLog";
            // 
            // UnInstalationControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "UnInstalationControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.Button btnUninstall;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblOK;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button btnCopyLogText;
        private System.Windows.Forms.RichTextBox richTextBoxLog;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
