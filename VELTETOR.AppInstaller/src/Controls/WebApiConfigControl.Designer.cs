using Installer.Properties;

namespace Installer.Controls
{
    partial class WebApiConfigControl
    {
        /// <summary> 
        /// Vyžaduje se proměnná návrháře.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.RichTextBox lblWelcomeText;
        private System.Windows.Forms.GroupBox gb_Databaze;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.CheckBox chb_iisEnabled;
        private System.Windows.Forms.Label lbl_iisAppPool;
        private System.Windows.Forms.TextBox tb_iisAppPool;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label lbl_iisSitePath;
        private System.Windows.Forms.TextBox tb_iisSitePath;
        private System.Windows.Forms.Button btn_selectIISSitePath;
        private System.Windows.Forms.Label lbl_iisSiteName;
        private System.Windows.Forms.TextBox tb_iisSiteName;
        private System.Windows.Forms.Label lbl_iisAppName;
        private System.Windows.Forms.TextBox tb_iisAppName;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Button btnCopyLogText;
        private System.Windows.Forms.RichTextBox richTextBoxLog;

        /// <summary> 
        /// Uvolněte všechny používané prostředky.
        /// </summary>
        /// <param name="disposing">hodnota true, když by se měl spravovaný prostředek odstranit; jinak false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            errorProvider?.Dispose();
            base.Dispose(disposing);
        }

        #region Kód vygenerovaný pomocí Návrháře komponent

        /// <summary>
        /// Metoda vyžadovaná pro podporu návrháře - neupravovat
        /// obsah této metody v editoru kódu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebApiConfigControl));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            richTextBoxLog = new System.Windows.Forms.RichTextBox();
            checkBox1 = new System.Windows.Forms.CheckBox();
            btnCopyLogText = new System.Windows.Forms.Button();
            gb_Databaze = new System.Windows.Forms.GroupBox();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            tb_iisAppName = new System.Windows.Forms.TextBox();
            lbl_iisAppName = new System.Windows.Forms.Label();
            tb_iisSiteName = new System.Windows.Forms.TextBox();
            lbl_iisSiteName = new System.Windows.Forms.Label();
            btn_selectIISSitePath = new System.Windows.Forms.Button();
            tb_iisSitePath = new System.Windows.Forms.TextBox();
            lbl_iisSitePath = new System.Windows.Forms.Label();
            tb_iisAppPool = new System.Windows.Forms.TextBox();
            lbl_iisAppPool = new System.Windows.Forms.Label();
            chb_iisEnabled = new System.Windows.Forms.CheckBox();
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
            tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 5);
            tableLayoutPanel1.Controls.Add(checkBox1, 0, 4);
            tableLayoutPanel1.Controls.Add(btnCopyLogText, 1, 4);
            tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 2);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 3);
            // 
            // richTextBoxLog
            // 
            resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
            richTextBoxLog.Name = "richTextBoxLog";
            richTextBoxLog.ReadOnly = true;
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
            tableLayoutPanel3.Controls.Add(tb_iisAppName, 1, 4);
            tableLayoutPanel3.Controls.Add(lbl_iisAppName, 0, 4);
            tableLayoutPanel3.Controls.Add(tb_iisSiteName, 1, 3);
            tableLayoutPanel3.Controls.Add(lbl_iisSiteName, 0, 3);
            tableLayoutPanel3.Controls.Add(btn_selectIISSitePath, 2, 2);
            tableLayoutPanel3.Controls.Add(tb_iisSitePath, 1, 2);
            tableLayoutPanel3.Controls.Add(lbl_iisSitePath, 0, 2);
            tableLayoutPanel3.Controls.Add(tb_iisAppPool, 1, 1);
            tableLayoutPanel3.Controls.Add(lbl_iisAppPool, 0, 1);
            tableLayoutPanel3.Controls.Add(chb_iisEnabled, 0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tb_iisAppName
            // 
            resources.ApplyResources(tb_iisAppName, "tb_iisAppName");
            tb_iisAppName.Name = "tb_iisAppName";
            // 
            // lbl_iisAppName
            // 
            resources.ApplyResources(lbl_iisAppName, "lbl_iisAppName");
            lbl_iisAppName.Name = "lbl_iisAppName";
            toolTip1.SetToolTip(lbl_iisAppName, resources.GetString("lbl_iisAppName.ToolTip"));
            // 
            // tb_iisSiteName
            // 
            resources.ApplyResources(tb_iisSiteName, "tb_iisSiteName");
            tb_iisSiteName.Name = "tb_iisSiteName";
            // 
            // lbl_iisSiteName
            // 
            resources.ApplyResources(lbl_iisSiteName, "lbl_iisSiteName");
            lbl_iisSiteName.Name = "lbl_iisSiteName";
            toolTip1.SetToolTip(lbl_iisSiteName, resources.GetString("lbl_iisSiteName.ToolTip"));
            // 
            // btn_selectIISSitePath
            // 
            resources.ApplyResources(btn_selectIISSitePath, "btn_selectIISSitePath");
            btn_selectIISSitePath.Name = "btn_selectIISSitePath";
            toolTip1.SetToolTip(btn_selectIISSitePath, resources.GetString("btn_selectIISSitePath.ToolTip"));
            btn_selectIISSitePath.UseVisualStyleBackColor = true;
            btn_selectIISSitePath.Click += Btn_selectIISSitePath_Click;
            // 
            // tb_iisSitePath
            // 
            resources.ApplyResources(tb_iisSitePath, "tb_iisSitePath");
            tb_iisSitePath.Name = "tb_iisSitePath";
            // 
            // lbl_iisSitePath
            // 
            resources.ApplyResources(lbl_iisSitePath, "lbl_iisSitePath");
            lbl_iisSitePath.Name = "lbl_iisSitePath";
            toolTip1.SetToolTip(lbl_iisSitePath, resources.GetString("lbl_iisSitePath.ToolTip"));
            // 
            // tb_iisAppPool
            // 
            resources.ApplyResources(tb_iisAppPool, "tb_iisAppPool");
            tb_iisAppPool.Name = "tb_iisAppPool";
            // 
            // lbl_iisAppPool
            // 
            resources.ApplyResources(lbl_iisAppPool, "lbl_iisAppPool");
            lbl_iisAppPool.Name = "lbl_iisAppPool";
            toolTip1.SetToolTip(lbl_iisAppPool, resources.GetString("lbl_iisAppPool.ToolTip"));
            // 
            // chb_iisEnabled
            // 
            resources.ApplyResources(chb_iisEnabled, "chb_iisEnabled");
            tableLayoutPanel3.SetColumnSpan(chb_iisEnabled, 3);
            chb_iisEnabled.Name = "chb_iisEnabled";
            toolTip1.SetToolTip(chb_iisEnabled, resources.GetString("chb_iisEnabled.ToolTip"));
            chb_iisEnabled.UseVisualStyleBackColor = true;
            chb_iisEnabled.CheckedChanged += Chb_iisEnabled_CheckedChanged;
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
            logoPictureBox.Image = Resources.IIS;
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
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
            // WebApiConfigControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "WebApiConfigControl";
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
    }
}
