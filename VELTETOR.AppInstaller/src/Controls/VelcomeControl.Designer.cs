namespace Installer.Controls
{
    partial class VelcomeControl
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

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VelcomeControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            lblTitle = new System.Windows.Forms.Label();
            lblWelcomeText = new System.Windows.Forms.RichTextBox();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            btnLanguageEn = new System.Windows.Forms.Button();
            btnLanguageCs = new System.Windows.Forms.Button();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            tableLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(logoPictureBox, 1, 0);
            tableLayoutPanel1.Controls.Add(lblTitle, 0, 1);
            tableLayoutPanel1.Controls.Add(lblWelcomeText, 0, 2);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 2, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // logoPictureBox
            // 
            logoPictureBox.Image = SettingResource.AppLogo;
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.TabStop = false;
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            tableLayoutPanel1.SetColumnSpan(lblTitle, 3);
            lblTitle.Name = "lblTitle";
            // 
            // lblWelcomeText
            // 
            lblWelcomeText.BackColor = System.Drawing.SystemColors.Control;
            lblWelcomeText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            tableLayoutPanel1.SetColumnSpan(lblWelcomeText, 3);
            resources.ApplyResources(lblWelcomeText, "lblWelcomeText");
            lblWelcomeText.Name = "lblWelcomeText";
            lblWelcomeText.ReadOnly = true;
            lblWelcomeText.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(LblWelcomeText_LinkClicked);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(btnLanguageEn, 2, 0);
            tableLayoutPanel2.Controls.Add(btnLanguageCs, 1, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // btnLanguageEn
            // 
            resources.ApplyResources(btnLanguageEn, "btnLanguageEn");
            btnLanguageEn.BackColor = System.Drawing.Color.Transparent;
            btnLanguageEn.FlatAppearance.BorderSize = 0;
            btnLanguageEn.Image = Installer.Properties.Resources.UnitedStates;
            btnLanguageEn.Name = "btnLanguageEn";
            btnLanguageEn.UseVisualStyleBackColor = false;
            btnLanguageEn.Click += new System.EventHandler(BtnLanguageEn_Click);
            // 
            // btnLanguageCs
            // 
            resources.ApplyResources(btnLanguageCs, "btnLanguageCs");
            btnLanguageCs.BackColor = System.Drawing.Color.Transparent;
            btnLanguageCs.FlatAppearance.BorderSize = 0;
            btnLanguageCs.Image = Installer.Properties.Resources.CzechRepublic;
            btnLanguageCs.Name = "btnLanguageCs";
            btnLanguageCs.UseVisualStyleBackColor = false;
            btnLanguageCs.Click += new System.EventHandler(BtnLanguageCs_Click);
            // 
            // VelcomeControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "VelcomeControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.Button btnLanguageCs;
        private System.Windows.Forms.Button btnLanguageEn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
