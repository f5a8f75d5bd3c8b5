namespace Installer.Controls
{
    partial class FinishInstallControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FinishInstallControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            gb_Databaze = new System.Windows.Forms.GroupBox();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            chShowPortal = new System.Windows.Forms.CheckBox();
            chShowWebAPI = new System.Windows.Forms.CheckBox();
            chb_launchApp = new System.Windows.Forms.CheckBox();
            chb_openWebsite = new System.Windows.Forms.CheckBox();
            chb_startMenuShortcut = new System.Windows.Forms.CheckBox();
            chb_desktopShortcut = new System.Windows.Forms.CheckBox();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            lblTitle = new System.Windows.Forms.Label();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            lblWelcomeText = new System.Windows.Forms.RichTextBox();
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
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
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
            tableLayoutPanel3.Controls.Add(chShowPortal, 1, 5);
            tableLayoutPanel3.Controls.Add(chShowWebAPI, 1, 4);
            tableLayoutPanel3.Controls.Add(chb_launchApp, 1, 3);
            tableLayoutPanel3.Controls.Add(chb_openWebsite, 1, 2);
            tableLayoutPanel3.Controls.Add(chb_startMenuShortcut, 1, 1);
            tableLayoutPanel3.Controls.Add(chb_desktopShortcut, 1, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // chShowPortal
            // 
            resources.ApplyResources(chShowPortal, "chShowPortal");
            chShowPortal.Checked = true;
            chShowPortal.CheckState = System.Windows.Forms.CheckState.Checked;
            chShowPortal.Name = "chShowPortal";
            chShowPortal.CheckedChanged += new System.EventHandler(ChShowPortal_CheckedChanged);
            // 
            // chShowWebAPI
            // 
            resources.ApplyResources(chShowWebAPI, "chShowWebAPI");
            chShowWebAPI.Name = "chShowWebAPI";
            chShowWebAPI.CheckedChanged += new System.EventHandler(ChShowWebAPI_CheckedChanged);
            // 
            // chb_launchApp
            // 
            resources.ApplyResources(chb_launchApp, "chb_launchApp");
            chb_launchApp.Checked = true;
            chb_launchApp.CheckState = System.Windows.Forms.CheckState.Checked;
            chb_launchApp.Name = "chb_launchApp";
            // 
            // chb_openWebsite
            // 
            resources.ApplyResources(chb_openWebsite, "chb_openWebsite");
            chb_openWebsite.Name = "chb_openWebsite";
            // 
            // chb_startMenuShortcut
            // 
            resources.ApplyResources(chb_startMenuShortcut, "chb_startMenuShortcut");
            chb_startMenuShortcut.Checked = true;
            chb_startMenuShortcut.CheckState = System.Windows.Forms.CheckState.Checked;
            chb_startMenuShortcut.Name = "chb_startMenuShortcut";
            // 
            // chb_desktopShortcut
            // 
            resources.ApplyResources(chb_desktopShortcut, "chb_desktopShortcut");
            chb_desktopShortcut.Checked = true;
            chb_desktopShortcut.CheckState = System.Windows.Forms.CheckState.Checked;
            chb_desktopShortcut.Name = "chb_desktopShortcut";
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
            logoPictureBox.Image = Installer.Properties.Resources.Finish;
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
            // FinishInstallControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "FinishInstallControl";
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

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox gb_Databaze;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.CheckBox chb_desktopShortcut;
        private System.Windows.Forms.CheckBox chb_startMenuShortcut;
        private System.Windows.Forms.CheckBox chb_openWebsite;
        private System.Windows.Forms.CheckBox chb_launchApp;
        private System.Windows.Forms.CheckBox chShowPortal;
        private System.Windows.Forms.CheckBox chShowWebAPI;
    }
}
