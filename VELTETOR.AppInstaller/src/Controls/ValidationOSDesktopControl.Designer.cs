using Installer.Properties;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Installer.Controls
{
    partial class ValidationOSDesktopControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidationOSDesktopControl));
            tableLayoutPanel1 = new TableLayoutPanel();
            gb_Databaze = new GroupBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            btnInstallNETCore = new Button();
            btnInstallNETDesktop = new Button();
            chDBConnection = new CustomControls.ImageStateCheckBox();
            imageList1 = new ImageList(components);
            chNETCore = new CustomControls.ImageStateCheckBox();
            chNetWindowsDesktop = new CustomControls.ImageStateCheckBox();
            lblOK = new Label();
            richTextBoxLog = new RichTextBox();
            lblError = new Label();
            btnTestConnectionDB = new Button();
            tableLayoutPanel2 = new TableLayoutPanel();
            lblTitle = new Label();
            logoPictureBox = new PictureBox();
            lblWelcomeText = new RichTextBox();
            checkBox1 = new CheckBox();
            btnCopyLogText = new Button();
            toolTip1 = new ToolTip(components);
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
            tableLayoutPanel3.Controls.Add(btnInstallNETCore, 2, 1);
            tableLayoutPanel3.Controls.Add(btnInstallNETDesktop, 2, 2);
            tableLayoutPanel3.Controls.Add(chDBConnection, 0, 0);
            tableLayoutPanel3.Controls.Add(chNETCore, 0, 1);
            tableLayoutPanel3.Controls.Add(chNetWindowsDesktop, 0, 2);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // btnInstallNETCore
            // 
            resources.ApplyResources(btnInstallNETCore, "btnInstallNETCore");
            btnInstallNETCore.Name = "btnInstallNETCore";
            btnInstallNETCore.UseVisualStyleBackColor = true;
            btnInstallNETCore.Click += BtnInstallNETCore_Click;
            // 
            // btnInstallNETDesktop
            // 
            resources.ApplyResources(btnInstallNETDesktop, "btnInstallNETDesktop");
            btnInstallNETDesktop.Name = "btnInstallNETDesktop";
            btnInstallNETDesktop.UseVisualStyleBackColor = true;
            btnInstallNETDesktop.Click += BtnInstallNETDesktop_Click;
            // 
            // chDBConnection
            // 
            resources.ApplyResources(chDBConnection, "chDBConnection");
            chDBConnection.ImageList = imageList1;
            chDBConnection.Name = "chDBConnection";
            // 
            // imageList1
            // 
            imageList1.ColorDepth = ColorDepth.Depth32Bit;
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, "ok2.png");
            imageList1.Images.SetKeyName(1, "error2.png");
            imageList1.Images.SetKeyName(2, "eventlogWarn.ico");
            // 
            // chNETCore
            // 
            resources.ApplyResources(chNETCore, "chNETCore");
            chNETCore.ImageList = imageList1;
            chNETCore.Name = "chNETCore";
            toolTip1.SetToolTip(chNETCore, resources.GetString("chNETCore.ToolTip"));
            // 
            // chNetWindowsDesktop
            // 
            resources.ApplyResources(chNetWindowsDesktop, "chNetWindowsDesktop");
            chNetWindowsDesktop.ImageList = imageList1;
            chNetWindowsDesktop.Name = "chNetWindowsDesktop";
            toolTip1.SetToolTip(chNetWindowsDesktop, resources.GetString("chNetWindowsDesktop.ToolTip"));
            // 
            // lblOK
            // 
            resources.ApplyResources(lblOK, "lblOK");
            tableLayoutPanel1.SetColumnSpan(lblOK, 3);
            lblOK.ForeColor = Color.ForestGreen;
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
            lblError.ForeColor = Color.Firebrick;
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
            logoPictureBox.Image = Resources.OSValidation;
            logoPictureBox.Name = "logoPictureBox";
            tableLayoutPanel2.SetRowSpan(logoPictureBox, 2);
            logoPictureBox.TabStop = false;
            // 
            // lblWelcomeText
            // 
            resources.ApplyResources(lblWelcomeText, "lblWelcomeText");
            lblWelcomeText.BackColor = SystemColors.Control;
            lblWelcomeText.BorderStyle = BorderStyle.None;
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
            // ValidationOSDesktopControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ValidationOSDesktopControl";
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
        #endregion
        private ToolTip toolTip1;
        private TableLayoutPanel tableLayoutPanel1;
        private PictureBox logoPictureBox;
        private Label lblTitle;
        private RichTextBox lblWelcomeText;
        private Button btnTestConnectionDB;
        private TableLayoutPanel tableLayoutPanel2;
        private Label lblError;
        private CheckBox checkBox1;
        private Button btnCopyLogText;
        private RichTextBox richTextBoxLog;
        private Label lblOK;
        private GroupBox gb_Databaze;
        private TableLayoutPanel tableLayoutPanel3;
        private ImageList imageList1;
        private CustomControls.ImageStateCheckBox chNETCore;
        private CustomControls.ImageStateCheckBox chDBConnection;
        private CustomControls.ImageStateCheckBox chNetWindowsDesktop;
        private Button btnInstallNETCore;
        private Button btnInstallNETDesktop;
    }
}
