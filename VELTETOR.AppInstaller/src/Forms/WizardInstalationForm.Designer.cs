namespace Installer.Forms
{
    partial class WizardInstalationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.ProgressBar progressBarDecompress;
        private System.Windows.Forms.TabControl tabControlWizard;
        private System.Windows.Forms.TabPage tabPage1;
        private Controls.VelcomeControl velcomeControl1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button btnClose;
        private Controls.ConnectionDBControl connectiondbControl1;
        private System.Windows.Forms.TabPage tabPage4;
        private Controls.DefaultConfigControl defaultConfigControl1;
        private System.Windows.Forms.TabPage tabPage5;
        private Controls.WebApiConfigControl iisConfigControl1;
        private System.Windows.Forms.TabPage tabPage6;
        private Controls.PortalConfigControl portalConfigControl1;
        private System.Windows.Forms.TabPage tabPage7;
        private Controls.ValidationOSControl validationosControl1;
        private System.Windows.Forms.TabPage tabPage8;
        private Controls.InstalationControl instalationControl1;
        private System.Windows.Forms.TabPage tabPage9;
        private Controls.FinishInstallControl finishInstallControl1;
        private System.Windows.Forms.TabPage tabPage10;
        private Controls.SharedConfigControl sharedConfigControl1;
        public System.Windows.Forms.Button btnPrevious;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardInstalationForm));
            btnPrevious = new System.Windows.Forms.Button();
            btnNext = new System.Windows.Forms.Button();
            progressBarDecompress = new System.Windows.Forms.ProgressBar();
            tabControlWizard = new System.Windows.Forms.TabControl();
            tabPage1 = new System.Windows.Forms.TabPage();
            velcomeControl1 = new Controls.VelcomeControl();
            tabPage3 = new System.Windows.Forms.TabPage();
            connectiondbControl1 = new Controls.ConnectionDBControl();
            tabPage4 = new System.Windows.Forms.TabPage();
            defaultConfigControl1 = new Controls.DefaultConfigControl();
            tabPage5 = new System.Windows.Forms.TabPage();
            iisConfigControl1 = new Controls.WebApiConfigControl();
            tabPage6 = new System.Windows.Forms.TabPage();
            portalConfigControl1 = new Controls.PortalConfigControl();
            tabPage7 = new System.Windows.Forms.TabPage();
            validationosControl1 = new Controls.ValidationOSControl();
            tabPage8 = new System.Windows.Forms.TabPage();
            instalationControl1 = new Controls.InstalationControl();
            tabPage9 = new System.Windows.Forms.TabPage();
            finishInstallControl1 = new Controls.FinishInstallControl();
            tabPage10 = new System.Windows.Forms.TabPage();
            sharedConfigControl1 = new Controls.SharedConfigControl();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            btnClose = new System.Windows.Forms.Button();
            tabControlWizard.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            tabPage5.SuspendLayout();
            tabPage6.SuspendLayout();
            tabPage7.SuspendLayout();
            tabPage8.SuspendLayout();
            tabPage9.SuspendLayout();
            tabPage10.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // btnPrevious
            // 
            resources.ApplyResources(btnPrevious, "btnPrevious");
            btnPrevious.Name = "btnPrevious";
            btnPrevious.UseVisualStyleBackColor = true;
            btnPrevious.Click += BtnPrevious_Click;
            // 
            // btnNext
            // 
            resources.ApplyResources(btnNext, "btnNext");
            btnNext.Name = "btnNext";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += BtnNext_Click;
            // 
            // progressBarDecompress
            // 
            resources.ApplyResources(progressBarDecompress, "progressBarDecompress");
            progressBarDecompress.Name = "progressBarDecompress";
            progressBarDecompress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // tabControlWizard
            // 
            tableLayoutPanel1.SetColumnSpan(tabControlWizard, 4);
            tabControlWizard.Controls.Add(tabPage1);
            tabControlWizard.Controls.Add(tabPage3);
            tabControlWizard.Controls.Add(tabPage4);
            tabControlWizard.Controls.Add(tabPage5);
            tabControlWizard.Controls.Add(tabPage6);
            tabControlWizard.Controls.Add(tabPage7);
            tabControlWizard.Controls.Add(tabPage8);
            tabControlWizard.Controls.Add(tabPage9);
            tabControlWizard.Controls.Add(tabPage10);
            resources.ApplyResources(tabControlWizard, "tabControlWizard");
            tabControlWizard.Name = "tabControlWizard";
            tabControlWizard.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(velcomeControl1);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // velcomeControl1
            // 
            resources.ApplyResources(velcomeControl1, "velcomeControl1");
            velcomeControl1.Name = "velcomeControl1";
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(connectiondbControl1);
            resources.ApplyResources(tabPage3, "tabPage3");
            tabPage3.Name = "tabPage3";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // connectiondbControl1
            // 
            resources.ApplyResources(connectiondbControl1, "connectiondbControl1");
            connectiondbControl1.ExistDB = false;
            connectiondbControl1.IsCorrectConnection = false;
            connectiondbControl1.Name = "connectiondbControl1";
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(defaultConfigControl1);
            resources.ApplyResources(tabPage4, "tabPage4");
            tabPage4.Name = "tabPage4";
            tabPage4.UseVisualStyleBackColor = true;
            // 
            // defaultConfigControl1
            // 
            resources.ApplyResources(defaultConfigControl1, "defaultConfigControl1");
            defaultConfigControl1.Name = "defaultConfigControl1";
            // 
            // tabPage5
            // 
            tabPage5.Controls.Add(iisConfigControl1);
            resources.ApplyResources(tabPage5, "tabPage5");
            tabPage5.Name = "tabPage5";
            tabPage5.UseVisualStyleBackColor = true;
            // 
            // iisConfigControl1
            // 
            resources.ApplyResources(iisConfigControl1, "iisConfigControl1");
            iisConfigControl1.Name = "iisConfigControl1";
            // 
            // tabPage6
            // 
            tabPage6.Controls.Add(portalConfigControl1);
            resources.ApplyResources(tabPage6, "tabPage6");
            tabPage6.Name = "tabPage6";
            tabPage6.UseVisualStyleBackColor = true;
            // 
            // portalConfigControl1
            // 
            resources.ApplyResources(portalConfigControl1, "portalConfigControl1");
            portalConfigControl1.Name = "portalConfigControl1";
            // 
            // tabPage7
            // 
            tabPage7.Controls.Add(validationosControl1);
            resources.ApplyResources(tabPage7, "tabPage7");
            tabPage7.Name = "tabPage7";
            tabPage7.UseVisualStyleBackColor = true;
            // 
            // validationosControl1
            // 
            resources.ApplyResources(validationosControl1, "validationosControl1");
            validationosControl1.IsCorrectWinRM = false;
            validationosControl1.Name = "validationosControl1";
            // 
            // tabPage8
            // 
            tabPage8.Controls.Add(instalationControl1);
            resources.ApplyResources(tabPage8, "tabPage8");
            tabPage8.Name = "tabPage8";
            tabPage8.UseVisualStyleBackColor = true;
            // 
            // instalationControl1
            // 
            resources.ApplyResources(instalationControl1, "instalationControl1");
            instalationControl1.Name = "instalationControl1";
            // 
            // tabPage9
            // 
            tabPage9.Controls.Add(finishInstallControl1);
            resources.ApplyResources(tabPage9, "tabPage9");
            tabPage9.Name = "tabPage9";
            tabPage9.UseVisualStyleBackColor = true;
            // 
            // finishInstallControl1
            // 
            resources.ApplyResources(finishInstallControl1, "finishInstallControl1");
            finishInstallControl1.Name = "finishInstallControl1";
            // 
            // tabPage10
            // 
            tabPage10.Controls.Add(sharedConfigControl1);
            resources.ApplyResources(tabPage10, "tabPage10");
            tabPage10.Name = "tabPage10";
            tabPage10.UseVisualStyleBackColor = true;
            // 
            // sharedConfigControl1
            // 
            resources.ApplyResources(sharedConfigControl1, "sharedConfigControl1");
            sharedConfigControl1.Name = "sharedConfigControl1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(btnClose, 3, 1);
            tableLayoutPanel1.Controls.Add(tabControlWizard, 0, 0);
            tableLayoutPanel1.Controls.Add(btnNext, 2, 1);
            tableLayoutPanel1.Controls.Add(progressBarDecompress, 0, 1);
            tableLayoutPanel1.Controls.Add(btnPrevious, 1, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // btnClose
            // 
            resources.ApplyResources(btnClose, "btnClose");
            btnClose.Name = "btnClose";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += BtnClose_Click;
            // 
            // WizardInstalationForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "WizardInstalationForm";
            FormClosed += WelcomeForm_FormClosed;
            tabControlWizard.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tabPage4.ResumeLayout(false);
            tabPage5.ResumeLayout(false);
            tabPage6.ResumeLayout(false);
            tabPage7.ResumeLayout(false);
            tabPage8.ResumeLayout(false);
            tabPage9.ResumeLayout(false);
            tabPage10.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
