namespace Installer.Controls
{
    partial class DefaultConfigControl
    {
        private System.ComponentModel.IContainer? components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            errorProvider?.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultConfigControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            groupBox1 = new System.Windows.Forms.GroupBox();
            tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            label1 = new System.Windows.Forms.Label();
            tb_mqttPort = new System.Windows.Forms.TextBox();
            lbl_mqttPort = new System.Windows.Forms.Label();
            lbl_mqttHost = new System.Windows.Forms.Label();
            tb_mqttHost = new System.Windows.Forms.TextBox();
            gb_Databaze = new System.Windows.Forms.GroupBox();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            tb_taskServerServiceName = new System.Windows.Forms.TextBox();
            lbl_taskServerServiceName = new System.Windows.Forms.Label();
            btnSelectDirectoryDesktop = new System.Windows.Forms.Button();
            btnSelectDirectoryTaskServer = new System.Windows.Forms.Button();
            btnSelectDirectory = new System.Windows.Forms.Button();
            tb_desktopApi = new System.Windows.Forms.TextBox();
            lbl_desktopApi = new System.Windows.Forms.Label();
            tb_taskServer = new System.Windows.Forms.TextBox();
            lbl_taskServer = new System.Windows.Forms.Label();
            tb_location = new System.Windows.Forms.TextBox();
            lbl_location = new System.Windows.Forms.Label();
            cb_lang = new System.Windows.Forms.ComboBox();
            lbl_lang = new System.Windows.Forms.Label();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            lblTitle = new System.Windows.Forms.Label();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            lblWelcomeText = new System.Windows.Forms.RichTextBox();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            gb_Databaze.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(groupBox1, 0, 3);
            tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 1);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            tableLayoutPanel1.SetColumnSpan(groupBox1, 2);
            groupBox1.Controls.Add(tableLayoutPanel4);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(tableLayoutPanel4, "tableLayoutPanel4");
            tableLayoutPanel4.Controls.Add(label1, 0, 0);
            tableLayoutPanel4.Controls.Add(tb_mqttPort, 1, 1);
            tableLayoutPanel4.Controls.Add(lbl_mqttPort, 0, 1);
            tableLayoutPanel4.Controls.Add(lbl_mqttHost, 0, 2);
            tableLayoutPanel4.Controls.Add(tb_mqttHost, 1, 2);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            tableLayoutPanel4.SetColumnSpan(label1, 3);
            label1.Name = "label1";
            toolTip1.SetToolTip(label1, resources.GetString("label1.ToolTip"));
            // 
            // tb_mqttPort
            // 
            resources.ApplyResources(tb_mqttPort, "tb_mqttPort");
            tb_mqttPort.Name = "tb_mqttPort";
            // 
            // lbl_mqttPort
            // 
            resources.ApplyResources(lbl_mqttPort, "lbl_mqttPort");
            lbl_mqttPort.Name = "lbl_mqttPort";
            toolTip1.SetToolTip(lbl_mqttPort, resources.GetString("lbl_mqttPort.ToolTip"));
            // 
            // lbl_mqttHost
            // 
            resources.ApplyResources(lbl_mqttHost, "lbl_mqttHost");
            lbl_mqttHost.Name = "lbl_mqttHost";
            toolTip1.SetToolTip(lbl_mqttHost, resources.GetString("lbl_mqttHost.ToolTip"));
            // 
            // tb_mqttHost
            // 
            resources.ApplyResources(tb_mqttHost, "tb_mqttHost");
            tb_mqttHost.Name = "tb_mqttHost";
            tb_mqttHost.ReadOnly = true;
            // 
            // gb_Databaze
            // 
            resources.ApplyResources(gb_Databaze, "gb_Databaze");
            tableLayoutPanel1.SetColumnSpan(gb_Databaze, 2);
            gb_Databaze.Controls.Add(tableLayoutPanel3);
            gb_Databaze.Name = "gb_Databaze";
            gb_Databaze.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(tb_taskServerServiceName, 4, 2);
            tableLayoutPanel3.Controls.Add(lbl_taskServerServiceName, 3, 2);
            tableLayoutPanel3.Controls.Add(btnSelectDirectoryDesktop, 2, 3);
            tableLayoutPanel3.Controls.Add(btnSelectDirectoryTaskServer, 2, 2);
            tableLayoutPanel3.Controls.Add(btnSelectDirectory, 2, 1);
            tableLayoutPanel3.Controls.Add(tb_desktopApi, 1, 3);
            tableLayoutPanel3.Controls.Add(lbl_desktopApi, 0, 3);
            tableLayoutPanel3.Controls.Add(tb_taskServer, 1, 2);
            tableLayoutPanel3.Controls.Add(lbl_taskServer, 0, 2);
            tableLayoutPanel3.Controls.Add(tb_location, 1, 1);
            tableLayoutPanel3.Controls.Add(lbl_location, 0, 1);
            tableLayoutPanel3.Controls.Add(cb_lang, 1, 0);
            tableLayoutPanel3.Controls.Add(lbl_lang, 0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tb_taskServerServiceName
            // 
            resources.ApplyResources(tb_taskServerServiceName, "tb_taskServerServiceName");
            tb_taskServerServiceName.Name = "tb_taskServerServiceName";
            // 
            // lbl_taskServerServiceName
            // 
            resources.ApplyResources(lbl_taskServerServiceName, "lbl_taskServerServiceName");
            lbl_taskServerServiceName.Name = "lbl_taskServerServiceName";
            toolTip1.SetToolTip(lbl_taskServerServiceName, resources.GetString("lbl_taskServerServiceName.ToolTip"));
            // 
            // btnSelectDirectoryDesktop
            // 
            resources.ApplyResources(btnSelectDirectoryDesktop, "btnSelectDirectoryDesktop");
            btnSelectDirectoryDesktop.Name = "btnSelectDirectoryDesktop";
            toolTip1.SetToolTip(btnSelectDirectoryDesktop, resources.GetString("btnSelectDirectoryDesktop.ToolTip"));
            btnSelectDirectoryDesktop.UseVisualStyleBackColor = true;
            btnSelectDirectoryDesktop.Click += Btn_selectWebApi_Click;
            // 
            // btnSelectDirectoryTaskServer
            // 
            resources.ApplyResources(btnSelectDirectoryTaskServer, "btnSelectDirectoryTaskServer");
            btnSelectDirectoryTaskServer.Name = "btnSelectDirectoryTaskServer";
            toolTip1.SetToolTip(btnSelectDirectoryTaskServer, resources.GetString("btnSelectDirectoryTaskServer.ToolTip"));
            btnSelectDirectoryTaskServer.UseVisualStyleBackColor = true;
            btnSelectDirectoryTaskServer.Click += Btn_selectTaskServer_Click;
            // 
            // btnSelectDirectory
            // 
            resources.ApplyResources(btnSelectDirectory, "btnSelectDirectory");
            btnSelectDirectory.Name = "btnSelectDirectory";
            toolTip1.SetToolTip(btnSelectDirectory, resources.GetString("btnSelectDirectory.ToolTip"));
            btnSelectDirectory.UseVisualStyleBackColor = true;
            btnSelectDirectory.Click += BtnSelectDirectory_Click;
            // 
            // tb_desktopApi
            // 
            resources.ApplyResources(tb_desktopApi, "tb_desktopApi");
            tb_desktopApi.Name = "tb_desktopApi";
            // 
            // lbl_desktopApi
            // 
            resources.ApplyResources(lbl_desktopApi, "lbl_desktopApi");
            lbl_desktopApi.Name = "lbl_desktopApi";
            toolTip1.SetToolTip(lbl_desktopApi, resources.GetString("lbl_desktopApi.ToolTip"));
            // 
            // tb_taskServer
            // 
            resources.ApplyResources(tb_taskServer, "tb_taskServer");
            tb_taskServer.Name = "tb_taskServer";
            tb_taskServer.TextChanged += Tb_taskServer_TextChanged;
            // 
            // lbl_taskServer
            // 
            resources.ApplyResources(lbl_taskServer, "lbl_taskServer");
            lbl_taskServer.Name = "lbl_taskServer";
            toolTip1.SetToolTip(lbl_taskServer, resources.GetString("lbl_taskServer.ToolTip"));
            // 
            // tb_location
            // 
            resources.ApplyResources(tb_location, "tb_location");
            tb_location.Name = "tb_location";
            tb_location.TextChanged += Tb_location_TextChanged;
            // 
            // lbl_location
            // 
            resources.ApplyResources(lbl_location, "lbl_location");
            lbl_location.Name = "lbl_location";
            toolTip1.SetToolTip(lbl_location, resources.GetString("lbl_location.ToolTip"));
            // 
            // cb_lang
            // 
            resources.ApplyResources(cb_lang, "cb_lang");
            cb_lang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_lang.FormattingEnabled = true;
            cb_lang.Name = "cb_lang";
            // 
            // lbl_lang
            // 
            resources.ApplyResources(lbl_lang, "lbl_lang");
            lbl_lang.Name = "lbl_lang";
            toolTip1.SetToolTip(lbl_lang, resources.GetString("lbl_lang.ToolTip"));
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
            logoPictureBox.Image = Installer.Properties.Resources.DefConfig;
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
            // toolTip1
            // 
            toolTip1.IsBalloon = true;
            // 
            // DefaultConfigControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "DefaultConfigControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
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

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox gb_Databaze;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lbl_lang;
        private System.Windows.Forms.ComboBox cb_lang;
        private System.Windows.Forms.Label lbl_location;
        private System.Windows.Forms.TextBox tb_location;
        private System.Windows.Forms.Label lbl_taskServer;
        private System.Windows.Forms.TextBox tb_taskServer;
        private System.Windows.Forms.Label lbl_desktopApi;
        private System.Windows.Forms.TextBox tb_desktopApi;
        private System.Windows.Forms.Button btnSelectDirectory;
        private System.Windows.Forms.Button btnSelectDirectoryTaskServer;
        private System.Windows.Forms.Button btnSelectDirectoryDesktop;
        private System.Windows.Forms.Label lbl_taskServerServiceName;
        private System.Windows.Forms.TextBox tb_taskServerServiceName;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Label lbl_mqttPort;
        private System.Windows.Forms.TextBox tb_mqttPort;
        private System.Windows.Forms.Label lbl_mqttHost;
        private System.Windows.Forms.TextBox tb_mqttHost;
        private System.Windows.Forms.Label label1;
    }
}
