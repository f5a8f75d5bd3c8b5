namespace Installer.Controls
{
    partial class VelcomeChangeControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VelcomeChangeControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            gb_Databaze = new System.Windows.Forms.GroupBox();
            tableLayoutPanelRadioButtons = new System.Windows.Forms.TableLayoutPanel();
            rbUpdate = new System.Windows.Forms.RadioButton();
            rbUninstall = new System.Windows.Forms.RadioButton();
            logoPictureBox = new System.Windows.Forms.PictureBox();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            lblTitle = new System.Windows.Forms.Label();
            lblDescription = new System.Windows.Forms.Label();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            btnLanguageCs = new System.Windows.Forms.Button();
            btnLanguageEn = new System.Windows.Forms.Button();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1.SuspendLayout();
            gb_Databaze.SuspendLayout();
            tableLayoutPanelRadioButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 3);
            tableLayoutPanel1.Controls.Add(logoPictureBox, 1, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 1);
            tableLayoutPanel1.Controls.Add(lblDescription, 0, 2);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 2, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // gb_Databaze
            // 
            resources.ApplyResources(gb_Databaze, "gb_Databaze");
            tableLayoutPanel1.SetColumnSpan(gb_Databaze, 3);
            gb_Databaze.Controls.Add(tableLayoutPanelRadioButtons);
            gb_Databaze.Name = "gb_Databaze";
            gb_Databaze.TabStop = false;
            // 
            // tableLayoutPanelRadioButtons
            // 
            resources.ApplyResources(tableLayoutPanelRadioButtons, "tableLayoutPanelRadioButtons");
            tableLayoutPanelRadioButtons.Controls.Add(rbUpdate, 1, 0);
            tableLayoutPanelRadioButtons.Controls.Add(rbUninstall, 2, 0);
            tableLayoutPanelRadioButtons.Name = "tableLayoutPanelRadioButtons";
            // 
            // rbUpdate
            // 
            resources.ApplyResources(rbUpdate, "rbUpdate");
            rbUpdate.Name = "rbUpdate";
            rbUpdate.TabStop = true;
            rbUpdate.UseVisualStyleBackColor = true;
            rbUpdate.CheckedChanged += new System.EventHandler(RbUpdate_CheckedChanged);
            rbUpdate.Click += new System.EventHandler(RbUpdate_Click);
            // 
            // rbUninstall
            // 
            resources.ApplyResources(rbUninstall, "rbUninstall");
            rbUninstall.Name = "rbUninstall";
            rbUninstall.TabStop = true;
            rbUninstall.UseVisualStyleBackColor = true;
            rbUninstall.CheckedChanged += new System.EventHandler(RbUninstall_CheckedChanged);
            rbUninstall.Click += new System.EventHandler(RbUninstall_Click);
            // 
            // logoPictureBox
            // 
            logoPictureBox.Image = SettingResource.AppLogo;
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.TabStop = false;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel1.SetColumnSpan(tableLayoutPanel3, 3);
            tableLayoutPanel3.Controls.Add(lblTitle, 0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // lblDescription
            // 
            tableLayoutPanel1.SetColumnSpan(lblDescription, 3);
            resources.ApplyResources(lblDescription, "lblDescription");
            lblDescription.Name = "lblDescription";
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
            btnLanguageCs.BackColor = System.Drawing.Color.Transparent;
            btnLanguageCs.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(btnLanguageCs, "btnLanguageCs");
            btnLanguageCs.Image = Installer.Properties.Resources.CzechRepublic;
            btnLanguageCs.Name = "btnLanguageCs";
            btnLanguageCs.UseVisualStyleBackColor = false;
            btnLanguageCs.Click += new System.EventHandler(BtnLanguageCs_Click);
            // 
            // btnLanguageEn
            // 
            btnLanguageEn.BackColor = System.Drawing.Color.Transparent;
            btnLanguageEn.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(btnLanguageEn, "btnLanguageEn");
            btnLanguageEn.Image = Installer.Properties.Resources.UnitedStates;
            btnLanguageEn.Name = "btnLanguageEn";
            btnLanguageEn.UseVisualStyleBackColor = false;
            btnLanguageEn.Click += new System.EventHandler(BtnLanguageEn_Click);
            // 
            // VelcomeChangeControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "VelcomeChangeControl";
            Load += new System.EventHandler(VelcomeChangeControl_Load);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            gb_Databaze.ResumeLayout(false);
            gb_Databaze.PerformLayout();
            tableLayoutPanelRadioButtons.ResumeLayout(false);
            tableLayoutPanelRadioButtons.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Button btnLanguageCs;
        private System.Windows.Forms.Button btnLanguageEn;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.GroupBox gb_Databaze;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelRadioButtons;
        private System.Windows.Forms.RadioButton rbUpdate;
        private System.Windows.Forms.RadioButton rbUninstall;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
