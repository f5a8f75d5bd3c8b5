namespace Installer.Controls
{
    partial class SharedConfigControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox gb_Databaze;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.CheckBox ch_PrepareWebApiPortal;
        private System.Windows.Forms.CheckBox ch_PrepareDesktop;
        private System.Windows.Forms.Label lbl_portalOutputDir;
        private System.Windows.Forms.TextBox tb_SharedDir;
        private System.Windows.Forms.Label lbl_portalOdata;
        private System.Windows.Forms.TextBox tb_DestopPath;
        private System.Windows.Forms.Button btn_SelectOutputDir;
        private System.Windows.Forms.Label lbl_iisAppName;
        private System.Windows.Forms.TextBox tb_WebAPIPath;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button btnCopyLogText;
        private System.Windows.Forms.RichTextBox richTextBoxLog;
        private System.Windows.Forms.TextBox tb_PortalPath;
        private System.Windows.Forms.Label label1;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedConfigControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.richTextBoxLog = new System.Windows.Forms.RichTextBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.btnCopyLogText = new System.Windows.Forms.Button();
            this.gb_Databaze = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lbl_portalOutputDir = new System.Windows.Forms.Label();
            this.tb_SharedDir = new System.Windows.Forms.TextBox();
            this.tb_DestopPath = new System.Windows.Forms.TextBox();
            this.lbl_iisAppName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_WebAPIPath = new System.Windows.Forms.TextBox();
            this.tb_PortalPath = new System.Windows.Forms.TextBox();
            this.btn_SelectOutputDir = new System.Windows.Forms.Button();
            this.ch_PrepareDesktop = new System.Windows.Forms.CheckBox();
            this.ch_PrepareWebApiPortal = new System.Windows.Forms.CheckBox();
            this.lbl_portalOdata = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.lblWelcomeText = new System.Windows.Forms.RichTextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.gb_Databaze.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.richTextBoxLog, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.checkBox1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnCopyLogText, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.gb_Databaze, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // richTextBoxLog
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.richTextBoxLog, 3);
            resources.ApplyResources(this.richTextBoxLog, "richTextBoxLog");
            this.richTextBoxLog.Name = "richTextBoxLog";
            this.richTextBoxLog.ReadOnly = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.CheckBox1_CheckedChanged);
            // 
            // btnCopyLogText
            // 
            resources.ApplyResources(this.btnCopyLogText, "btnCopyLogText");
            this.btnCopyLogText.Name = "btnCopyLogText";
            this.btnCopyLogText.UseVisualStyleBackColor = true;
            this.btnCopyLogText.Click += new System.EventHandler(this.BtnCopyLogText_Click);
            // 
            // gb_Databaze
            // 
            resources.ApplyResources(this.gb_Databaze, "gb_Databaze");
            this.tableLayoutPanel1.SetColumnSpan(this.gb_Databaze, 2);
            this.gb_Databaze.Controls.Add(this.tableLayoutPanel3);
            this.gb_Databaze.Name = "gb_Databaze";
            this.gb_Databaze.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.lbl_portalOutputDir, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tb_SharedDir, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.tb_DestopPath, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.lbl_iisAppName, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.label1, 0, 5);
            this.tableLayoutPanel3.Controls.Add(this.tb_WebAPIPath, 1, 4);
            this.tableLayoutPanel3.Controls.Add(this.tb_PortalPath, 1, 5);
            this.tableLayoutPanel3.Controls.Add(this.btn_SelectOutputDir, 3, 0);
            this.tableLayoutPanel3.Controls.Add(this.ch_PrepareDesktop, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.ch_PrepareWebApiPortal, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.lbl_portalOdata, 0, 2);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lbl_portalOutputDir
            // 
            resources.ApplyResources(this.lbl_portalOutputDir, "lbl_portalOutputDir");
            this.lbl_portalOutputDir.Name = "lbl_portalOutputDir";
            this.toolTip1.SetToolTip(this.lbl_portalOutputDir, resources.GetString("lbl_portalOutputDir.ToolTip"));
            // 
            // tb_SharedDir
            // 
            resources.ApplyResources(this.tb_SharedDir, "tb_SharedDir");
            this.tb_SharedDir.Name = "tb_SharedDir";
            this.tb_SharedDir.TextChanged += new System.EventHandler(this.Tb_SharedDir_TextChanged);
            // 
            // tb_DestopPath
            // 
            resources.ApplyResources(this.tb_DestopPath, "tb_DestopPath");
            this.tb_DestopPath.Name = "tb_DestopPath";
            this.tb_DestopPath.ReadOnly = true;
            // 
            // lbl_iisAppName
            // 
            resources.ApplyResources(this.lbl_iisAppName, "lbl_iisAppName");
            this.lbl_iisAppName.Name = "lbl_iisAppName";
            this.toolTip1.SetToolTip(this.lbl_iisAppName, resources.GetString("lbl_iisAppName.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // tb_WebAPIPath
            // 
            resources.ApplyResources(this.tb_WebAPIPath, "tb_WebAPIPath");
            this.tb_WebAPIPath.Name = "tb_WebAPIPath";
            this.tb_WebAPIPath.ReadOnly = true;
            // 
            // tb_PortalPath
            // 
            resources.ApplyResources(this.tb_PortalPath, "tb_PortalPath");
            this.tb_PortalPath.Name = "tb_PortalPath";
            this.tb_PortalPath.ReadOnly = true;
            // 
            // btn_SelectOutputDir
            // 
            resources.ApplyResources(this.btn_SelectOutputDir, "btn_SelectOutputDir");
            this.btn_SelectOutputDir.Name = "btn_SelectOutputDir";
            this.toolTip1.SetToolTip(this.btn_SelectOutputDir, resources.GetString("btn_SelectOutputDir.ToolTip"));
            this.btn_SelectOutputDir.UseVisualStyleBackColor = true;
            this.btn_SelectOutputDir.Click += new System.EventHandler(this.Btn_selectPortalOutputDir_Click);
            // 
            // ch_PrepareDesktop
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.ch_PrepareDesktop, 3);
            resources.ApplyResources(this.ch_PrepareDesktop, "ch_PrepareDesktop");
            this.ch_PrepareDesktop.Name = "ch_PrepareDesktop";
            this.toolTip1.SetToolTip(this.ch_PrepareDesktop, resources.GetString("ch_PrepareDesktop.ToolTip"));
            this.ch_PrepareDesktop.UseVisualStyleBackColor = true;
            this.ch_PrepareDesktop.CheckedChanged += new System.EventHandler(this.Ch_PrepareDesktop_CheckedChanged);
            // 
            // ch_PrepareWebApiPortal
            // 
            this.tableLayoutPanel3.SetColumnSpan(this.ch_PrepareWebApiPortal, 3);
            resources.ApplyResources(this.ch_PrepareWebApiPortal, "ch_PrepareWebApiPortal");
            this.ch_PrepareWebApiPortal.Name = "ch_PrepareWebApiPortal";
            this.toolTip1.SetToolTip(this.ch_PrepareWebApiPortal, resources.GetString("ch_PrepareWebApiPortal.ToolTip"));
            this.ch_PrepareWebApiPortal.UseVisualStyleBackColor = true;
            this.ch_PrepareWebApiPortal.CheckedChanged += new System.EventHandler(this.Ch_PrepareWebApiPortal_CheckedChanged);
            // 
            // lbl_portalOdata
            // 
            resources.ApplyResources(this.lbl_portalOdata, "lbl_portalOdata");
            this.lbl_portalOdata.Name = "lbl_portalOdata";
            this.toolTip1.SetToolTip(this.lbl_portalOdata, resources.GetString("lbl_portalOdata.ToolTip"));
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 5);
            this.tableLayoutPanel2.Controls.Add(this.lblTitle, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.logoPictureBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblWelcomeText, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.Name = "lblTitle";
            // 
            // logoPictureBox
            // 
            resources.ApplyResources(this.logoPictureBox, "logoPictureBox");
            this.logoPictureBox.Image = Installer.Properties.Resources.Decompress;
            this.logoPictureBox.Name = "logoPictureBox";
            this.tableLayoutPanel2.SetRowSpan(this.logoPictureBox, 2);
            this.logoPictureBox.TabStop = false;
            // 
            // lblWelcomeText
            // 
            resources.ApplyResources(this.lblWelcomeText, "lblWelcomeText");
            this.lblWelcomeText.BackColor = System.Drawing.SystemColors.Control;
            this.lblWelcomeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblWelcomeText.Name = "lblWelcomeText";
            this.lblWelcomeText.ReadOnly = true;
            this.tableLayoutPanel2.SetRowSpan(this.lblWelcomeText, 2);
            // 
            // toolTip1
            // 
            this.toolTip1.IsBalloon = true;
            // 
            // SharedConfigControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SharedConfigControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.gb_Databaze.ResumeLayout(false);
            this.gb_Databaze.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
