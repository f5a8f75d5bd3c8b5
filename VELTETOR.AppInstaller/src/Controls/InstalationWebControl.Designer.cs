namespace Installer.Controls
{
	partial class InstalationWebControl
	{
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstalationWebControl));
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			txtPortalPath = new System.Windows.Forms.TextBox();
			lblPortal = new System.Windows.Forms.Label();
			txtInstalWebApiPath = new System.Windows.Forms.TextBox();
			lblInstalPath = new System.Windows.Forms.Label();
			lblOK = new System.Windows.Forms.Label();
			richTextBoxLog = new System.Windows.Forms.RichTextBox();
			tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			lblTitle = new System.Windows.Forms.Label();
			logoPictureBox = new System.Windows.Forms.PictureBox();
			lblWelcomeText = new System.Windows.Forms.RichTextBox();
			checkBox1 = new System.Windows.Forms.CheckBox();
			btnCopyLogText = new System.Windows.Forms.Button();
			lblError = new System.Windows.Forms.Label();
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
			tableLayoutPanel1.Controls.Add(txtPortalPath, 1, 2);
			tableLayoutPanel1.Controls.Add(lblPortal, 0, 2);
			tableLayoutPanel1.Controls.Add(txtInstalWebApiPath, 1, 1);
			tableLayoutPanel1.Controls.Add(lblInstalPath, 0, 1);
			tableLayoutPanel1.Controls.Add(lblOK, 0, 8);
			tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 11);
			tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
			tableLayoutPanel1.Controls.Add(checkBox1, 0, 10);
			tableLayoutPanel1.Controls.Add(btnCopyLogText, 3, 10);
			tableLayoutPanel1.Controls.Add(lblError, 0, 7);
			tableLayoutPanel1.Controls.Add(btnInstall, 0, 3);
			tableLayoutPanel1.Controls.Add(btnUninstall, 0, 5);
			tableLayoutPanel1.Controls.Add(btnCancel, 0, 6);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// txtPortalPath
			// 
			tableLayoutPanel1.SetColumnSpan(txtPortalPath, 2);
			resources.ApplyResources(txtPortalPath, "txtPortalPath");
			txtPortalPath.Name = "txtPortalPath";
			txtPortalPath.ReadOnly = true;
			// 
			// lblPortal
			// 
			resources.ApplyResources(lblPortal, "lblPortal");
			lblPortal.Name = "lblPortal";
			toolTip1.SetToolTip(lblPortal, resources.GetString("lblPortal.ToolTip"));
			// 
			// txtInstalWebApiPath
			// 
			tableLayoutPanel1.SetColumnSpan(txtInstalWebApiPath, 2);
			resources.ApplyResources(txtInstalWebApiPath, "txtInstalWebApiPath");
			txtInstalWebApiPath.Name = "txtInstalWebApiPath";
			txtInstalWebApiPath.ReadOnly = true;
			// 
			// lblInstalPath
			// 
			resources.ApplyResources(lblInstalPath, "lblInstalPath");
			lblInstalPath.Name = "lblInstalPath";
			// 
			// lblOK
			// 
			resources.ApplyResources(lblOK, "lblOK");
			tableLayoutPanel1.SetColumnSpan(lblOK, 4);
			lblOK.ForeColor = System.Drawing.Color.ForestGreen;
			lblOK.Name = "lblOK";
			// 
			// richTextBoxLog
			// 
			tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 4);
			resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
			richTextBoxLog.Name = "richTextBoxLog";
			richTextBoxLog.ReadOnly = true;
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
			tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 6);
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
			// lblError
			// 
			resources.ApplyResources(lblError, "lblError");
			tableLayoutPanel1.SetColumnSpan(lblError, 4);
			lblError.ForeColor = System.Drawing.Color.Firebrick;
			lblError.Name = "lblError";
			// 
			// btnInstall
			// 
			resources.ApplyResources(btnInstall, "btnInstall");
			tableLayoutPanel1.SetColumnSpan(btnInstall, 4);
			btnInstall.Name = "btnInstall";
			toolTip1.SetToolTip(btnInstall, resources.GetString("btnInstall.ToolTip"));
			btnInstall.UseVisualStyleBackColor = true;
			btnInstall.Click += BtnInstall_Click;
			// 
			// btnUninstall
			// 
			resources.ApplyResources(btnUninstall, "btnUninstall");
			tableLayoutPanel1.SetColumnSpan(btnUninstall, 4);
			btnUninstall.Name = "btnUninstall";
			toolTip1.SetToolTip(btnUninstall, resources.GetString("btnUninstall.ToolTip"));
			btnUninstall.UseVisualStyleBackColor = true;
			btnUninstall.Click += BtnUninstall_Click;
			// 
			// btnCancel
			// 
			resources.ApplyResources(btnCancel, "btnCancel");
			tableLayoutPanel1.SetColumnSpan(btnCancel, 4);
			btnCancel.Name = "btnCancel";
			toolTip1.SetToolTip(btnCancel, resources.GetString("btnCancel.ToolTip"));
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += BtnCancel_Click;
			// 
			// toolTip1
			// 
			toolTip1.IsBalloon = true;
			// 
			// InstalationWebControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel1);
			Name = "InstalationWebControl";
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
			ResumeLayout(false);
		}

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
		private System.Windows.Forms.TextBox txtInstalWebApiPath;
		private System.Windows.Forms.Button btnUninstall;
		private System.Windows.Forms.Label lblPortal;
		private System.Windows.Forms.TextBox txtPortalPath;
	}
}
