namespace Installer.Controls
{
    partial class ValidationOSWebControl
    {
        /// <summary> 
        /// Vyžaduje se proměnná návrháře.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.Button btnTestConnectionDB;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button btnCopyLogText;
        private System.Windows.Forms.RichTextBox richTextBoxLog;
        private System.Windows.Forms.Label lblOK;
        private System.Windows.Forms.GroupBox gb_Databaze;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.ImageList imageList1;
        private Installer.CustomControls.ImageStateCheckBox chNETCore;
        private Installer.CustomControls.ImageStateCheckBox chDBConnection;
        private Installer.CustomControls.ImageStateCheckBox chAspNetCore;
        private System.Windows.Forms.Button btnInstallNETCore;
        private System.Windows.Forms.Button btnInstallAspNetCore;
        private Installer.CustomControls.ImageStateCheckBox chWinRM;
        private System.Windows.Forms.Button btnInstallWinRM;

        /// <summary> 
        /// Uvolněte všechny používané prostředky.
        /// </summary>
        /// <param name="disposing">true, když by se spravované prostředky měly odstranit; jinak false.</param>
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidationOSWebControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            gb_Databaze = new System.Windows.Forms.GroupBox();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            chNETCore = new Installer.CustomControls.ImageStateCheckBox();
            imageList1 = new System.Windows.Forms.ImageList(components);
            btnInstallNETCore = new System.Windows.Forms.Button();
            chAspNetCore = new Installer.CustomControls.ImageStateCheckBox();
            btnInstallAspNetCore = new System.Windows.Forms.Button();
            btnInstallWinRM = new System.Windows.Forms.Button();
            chWinRM = new Installer.CustomControls.ImageStateCheckBox();
            chDBConnection = new Installer.CustomControls.ImageStateCheckBox();
            lblOK = new System.Windows.Forms.Label();
            richTextBoxLog = new System.Windows.Forms.RichTextBox();
            lblError = new System.Windows.Forms.Label();
            btnTestConnectionDB = new System.Windows.Forms.Button();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            lblTitle = new System.Windows.Forms.Label();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            lblWelcomeText = new System.Windows.Forms.RichTextBox();
            checkBox1 = new System.Windows.Forms.CheckBox();
            btnCopyLogText = new System.Windows.Forms.Button();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            gb_Databaze.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 1);
            tableLayoutPanel1.Controls.Add(lblOK, 0, 4);
            tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 6);
            tableLayoutPanel1.Controls.Add(lblError, 0, 3);
            tableLayoutPanel1.Controls.Add(btnTestConnectionDB, 1, 2);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(checkBox1, 0, 5);
            tableLayoutPanel1.Controls.Add(btnCopyLogText, 2, 5);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // gb_Databaze
            // 
            resources.ApplyResources(gb_Databaze, "gb_Databaze");
            tableLayoutPanel1.SetColumnSpan(gb_Databaze, 3);
            gb_Databaze.Controls.Add(tableLayoutPanel3);
            gb_Databaze.Name = "gb_Databaze";
            gb_Databaze.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(chNETCore, 0, 2);
            tableLayoutPanel3.Controls.Add(btnInstallNETCore, 2, 2);
            tableLayoutPanel3.Controls.Add(chAspNetCore, 0, 3);
            tableLayoutPanel3.Controls.Add(btnInstallAspNetCore, 2, 3);
            tableLayoutPanel3.Controls.Add(btnInstallWinRM, 2, 1);
            tableLayoutPanel3.Controls.Add(chWinRM, 0, 1);
            tableLayoutPanel3.Controls.Add(chDBConnection, 0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // chNETCore
            // 
            resources.ApplyResources(chNETCore, "chNETCore");
            chNETCore.ImageList = imageList1;
            chNETCore.Name = "chNETCore";
            toolTip1.SetToolTip(chNETCore, resources.GetString("chNETCore.ToolTip"));
            // 
            // imageList1
            // 
            imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            imageList1.Images.SetKeyName(0, "ok2.png");
            imageList1.Images.SetKeyName(1, "error2.png");
            imageList1.Images.SetKeyName(2, "eventlogWarn.ico");

            // 
            // btnInstallNETCore
            // 
            resources.ApplyResources(btnInstallNETCore, "btnInstallNETCore");
            btnInstallNETCore.Name = "btnInstallNETCore";
            btnInstallNETCore.UseVisualStyleBackColor = true;
            btnInstallNETCore.Click += BtnInstallNETCore_Click;
            // 
            // chAspNetCore
            // 
            resources.ApplyResources(chAspNetCore, "chAspNetCore");
            chAspNetCore.ImageList = imageList1;
            chAspNetCore.Name = "chAspNetCore";
            toolTip1.SetToolTip(chAspNetCore, resources.GetString("chAspNetCore.ToolTip"));
            // 
            // btnInstallAspNetCore
            // 
            resources.ApplyResources(btnInstallAspNetCore, "btnInstallAspNetCore");
            btnInstallAspNetCore.Name = "btnInstallAspNetCore";
            btnInstallAspNetCore.UseVisualStyleBackColor = true;
            btnInstallAspNetCore.Click += BtnInstallAspNetCore_Click;
            // 
            // btnInstallWinRM
            // 
            resources.ApplyResources(btnInstallWinRM, "btnInstallWinRM");
            btnInstallWinRM.Name = "btnInstallWinRM";
            btnInstallWinRM.UseVisualStyleBackColor = true;
            btnInstallWinRM.Click += this.BtnInstallWinRM_Click;
            // 
            // chWinRM
            // 
            resources.ApplyResources(chWinRM, "chWinRM");
            chWinRM.ImageList = imageList1;
            chWinRM.Name = "chWinRM";
            toolTip1.SetToolTip(chWinRM, resources.GetString("chWinRM.ToolTip"));
            // 
            // chDBConnection
            // 
            resources.ApplyResources(chDBConnection, "chDBConnection");
            chDBConnection.ImageList = imageList1;
            chDBConnection.Name = "chDBConnection";
            // 
            // lblOK
            // 
            resources.ApplyResources(lblOK, "lblOK");
            tableLayoutPanel1.SetColumnSpan(lblOK, 3);
            lblOK.ForeColor = System.Drawing.Color.ForestGreen;
            lblOK.Name = "lblOK";
            // 
            // richTextBoxLog
            // 
            tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 3);
            resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
            richTextBoxLog.Name = "richTextBoxLog";
            richTextBoxLog.ReadOnly = true;
            // 
            // lblError
            // 
            resources.ApplyResources(lblError, "lblError");
            tableLayoutPanel1.SetColumnSpan(lblError, 3);
            lblError.ForeColor = System.Drawing.Color.Firebrick;
            lblError.Name = "lblError";
            // 
            // btnTestConnectionDB
            // 
            resources.ApplyResources(btnTestConnectionDB, "btnTestConnectionDB");
            btnTestConnectionDB.Name = "btnTestConnectionDB";
            btnTestConnectionDB.UseVisualStyleBackColor = true;
            btnTestConnectionDB.Click += BtnTestConnectionDB_Click;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 5);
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
            logoPictureBox.Image = Properties.Resources.OSValidation;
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
            // toolTip1
            // 
            toolTip1.IsBalloon = true;
            // 
            // ValidationOSWebControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ValidationOSWebControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            gb_Databaze.ResumeLayout(false);
            gb_Databaze.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            ResumeLayout(false);

        }
    }
}
