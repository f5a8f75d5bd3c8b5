namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards {
    partial class GaugeColorOptionsUserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
			this.ComboBoxRangeLocation = new DevExpress.XtraEditors.ImageComboBoxEdit();
			this.CheckEditRangeBar = new DevExpress.XtraEditors.CheckEdit();
			this.CheckEditTickMark = new DevExpress.XtraEditors.CheckEdit();
			this.CheckEditNeedle = new DevExpress.XtraEditors.CheckEdit();
			this.CheckEditText = new DevExpress.XtraEditors.CheckEdit();
			this.ComboBoxSchema = new DevExpress.XtraEditors.ImageComboBoxEdit();
			this.Range4Control = new VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards.GaugeColorControl();
			this.Range3Control = new VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards.GaugeColorControl();
			this.Range2Control = new VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards.GaugeColorControl();
			this.Range1Control = new VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards.GaugeColorControl();
			this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
			this.LayoutGroupComponents = new DevExpress.XtraLayout.LayoutControlGroup();
			this.LayoutItemTickMarks = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutItemText = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutItemRangeBar = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutItemSchemaNeedle = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutItemSchema = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutItemRangeBarLocation = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutGroupRange1 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutGroupRange2 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutGroupRange3 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
			this.LayoutGroupRange4 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
			this.layoutControl2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ComboBoxRangeLocation.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditRangeBar.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditTickMark.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditNeedle.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditText.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ComboBoxSchema.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupComponents)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemTickMarks)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemText)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemRangeBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemSchemaNeedle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemSchema)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemRangeBarLocation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
			this.SuspendLayout();
			// 
			// layoutControlGroup1
			// 
			this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.layoutControlGroup1.GroupBordersVisible = false;
			this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlGroup1.Name = "layoutControlGroup1";
			this.layoutControlGroup1.Size = new System.Drawing.Size(180, 120);
			// 
			// layoutControl2
			// 
			this.layoutControl2.Controls.Add(this.ComboBoxRangeLocation);
			this.layoutControl2.Controls.Add(this.CheckEditRangeBar);
			this.layoutControl2.Controls.Add(this.CheckEditTickMark);
			this.layoutControl2.Controls.Add(this.CheckEditNeedle);
			this.layoutControl2.Controls.Add(this.CheckEditText);
			this.layoutControl2.Controls.Add(this.ComboBoxSchema);
			this.layoutControl2.Controls.Add(this.Range4Control);
			this.layoutControl2.Controls.Add(this.Range3Control);
			this.layoutControl2.Controls.Add(this.Range2Control);
			this.layoutControl2.Controls.Add(this.Range1Control);
			this.layoutControl2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutControl2.Location = new System.Drawing.Point(0, 0);
			this.layoutControl2.Name = "layoutControl2";
			this.layoutControl2.Root = this.Root;
			this.layoutControl2.Size = new System.Drawing.Size(553, 476);
			this.layoutControl2.TabIndex = 0;
			this.layoutControl2.Text = "layoutControl2";
			// 
			// ComboBoxRangeLocation
			// 
			this.ComboBoxRangeLocation.Location = new System.Drawing.Point(376, 93);
			this.ComboBoxRangeLocation.Name = "ComboBoxRangeLocation";
			this.ComboBoxRangeLocation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.ComboBoxRangeLocation.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.ComboBoxRangeLocation.Size = new System.Drawing.Size(136, 20);
			this.ComboBoxRangeLocation.StyleController = this.layoutControl2;
			this.ComboBoxRangeLocation.TabIndex = 13;
			// 
			// CheckEditRangeBar
			// 
			this.CheckEditRangeBar.Location = new System.Drawing.Point(133, 45);
			this.CheckEditRangeBar.Name = "CheckEditRangeBar";
			this.CheckEditRangeBar.Properties.Caption = "";
			this.CheckEditRangeBar.Size = new System.Drawing.Size(130, 20);
			this.CheckEditRangeBar.StyleController = this.layoutControl2;
			this.CheckEditRangeBar.TabIndex = 12;
			// 
			// CheckEditTickMark
			// 
			this.CheckEditTickMark.Location = new System.Drawing.Point(376, 69);
			this.CheckEditTickMark.Name = "CheckEditTickMark";
			this.CheckEditTickMark.Properties.Caption = "";
			this.CheckEditTickMark.Size = new System.Drawing.Size(136, 20);
			this.CheckEditTickMark.StyleController = this.layoutControl2;
			this.CheckEditTickMark.TabIndex = 11;
			// 
			// CheckEditNeedle
			// 
			this.CheckEditNeedle.Location = new System.Drawing.Point(133, 69);
			this.CheckEditNeedle.Name = "CheckEditNeedle";
			this.CheckEditNeedle.Properties.Caption = "";
			this.CheckEditNeedle.Size = new System.Drawing.Size(130, 20);
			this.CheckEditNeedle.StyleController = this.layoutControl2;
			this.CheckEditNeedle.TabIndex = 10;
			// 
			// CheckEditText
			// 
			this.CheckEditText.Location = new System.Drawing.Point(376, 45);
			this.CheckEditText.Name = "CheckEditText";
			this.CheckEditText.Properties.Caption = "";
			this.CheckEditText.Size = new System.Drawing.Size(136, 20);
			this.CheckEditText.StyleController = this.layoutControl2;
			this.CheckEditText.TabIndex = 9;
			// 
			// ComboBoxSchema
			// 
			this.ComboBoxSchema.Location = new System.Drawing.Point(133, 93);
			this.ComboBoxSchema.Name = "ComboBoxSchema";
			this.ComboBoxSchema.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.ComboBoxSchema.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.ComboBoxSchema.Size = new System.Drawing.Size(130, 20);
			this.ComboBoxSchema.StyleController = this.layoutControl2;
			this.ComboBoxSchema.TabIndex = 8;
			// 
			// Range4Control
			// 
			this.Range4Control.Location = new System.Drawing.Point(280, 355);
			this.Range4Control.Name = "Range4Control";
			this.Range4Control.Size = new System.Drawing.Size(232, 144);
			this.Range4Control.TabIndex = 7;
			// 
			// Range3Control
			// 
			this.Range3Control.Location = new System.Drawing.Point(24, 355);
			this.Range3Control.Name = "Range3Control";
			this.Range3Control.Size = new System.Drawing.Size(228, 144);
			this.Range3Control.TabIndex = 6;
			// 
			// Range2Control
			// 
			this.Range2Control.Location = new System.Drawing.Point(280, 162);
			this.Range2Control.Name = "Range2Control";
			this.Range2Control.Size = new System.Drawing.Size(232, 144);
			this.Range2Control.TabIndex = 5;
			// 
			// Range1Control
			// 
			this.Range1Control.Location = new System.Drawing.Point(24, 162);
			this.Range1Control.Name = "Range1Control";
			this.Range1Control.Size = new System.Drawing.Size(228, 144);
			this.Range1Control.TabIndex = 4;
			// 
			// Root
			// 
			this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.Root.GroupBordersVisible = false;
			this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.LayoutGroupComponents,
            this.LayoutGroupRange1,
            this.LayoutGroupRange2,
            this.LayoutGroupRange3,
            this.LayoutGroupRange4});
			this.Root.Name = "Root";
			this.Root.Size = new System.Drawing.Size(536, 523);
			this.Root.TextVisible = false;
			// 
			// LayoutGroupComponents
			// 
			this.LayoutGroupComponents.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.LayoutItemTickMarks,
            this.LayoutItemText,
            this.LayoutItemRangeBar,
            this.LayoutItemSchemaNeedle,
            this.LayoutItemSchema,
            this.LayoutItemRangeBarLocation});
			this.LayoutGroupComponents.Location = new System.Drawing.Point(0, 0);
			this.LayoutGroupComponents.Name = "LayoutGroupComponents";
			this.LayoutGroupComponents.Size = new System.Drawing.Size(516, 117);
			this.LayoutGroupComponents.Text = "Components";
			// 
			// LayoutItemTickMarks
			// 
			this.LayoutItemTickMarks.Control = this.CheckEditTickMark;
			this.LayoutItemTickMarks.Location = new System.Drawing.Point(243, 24);
			this.LayoutItemTickMarks.Name = "LayoutItemTickMarks";
			this.LayoutItemTickMarks.Size = new System.Drawing.Size(249, 24);
			this.LayoutItemTickMarks.Text = "   Tick Marks: ";
			this.LayoutItemTickMarks.TextSize = new System.Drawing.Size(97, 13);
			// 
			// LayoutItemText
			// 
			this.LayoutItemText.Control = this.CheckEditText;
			this.LayoutItemText.Location = new System.Drawing.Point(243, 0);
			this.LayoutItemText.Name = "LayoutItemText";
			this.LayoutItemText.Size = new System.Drawing.Size(249, 24);
			this.LayoutItemText.Text = "   Text:";
			this.LayoutItemText.TextSize = new System.Drawing.Size(97, 13);
			// 
			// LayoutItemRangeBar
			// 
			this.LayoutItemRangeBar.Control = this.CheckEditRangeBar;
			this.LayoutItemRangeBar.Location = new System.Drawing.Point(0, 0);
			this.LayoutItemRangeBar.Name = "LayoutItemRangeBar";
			this.LayoutItemRangeBar.Size = new System.Drawing.Size(243, 24);
			this.LayoutItemRangeBar.Text = "Range  Bar:";
			this.LayoutItemRangeBar.TextSize = new System.Drawing.Size(97, 13);
			// 
			// LayoutItemSchemaNeedle
			// 
			this.LayoutItemSchemaNeedle.Control = this.CheckEditNeedle;
			this.LayoutItemSchemaNeedle.Location = new System.Drawing.Point(0, 24);
			this.LayoutItemSchemaNeedle.Name = "LayoutItemSchemaNeedle";
			this.LayoutItemSchemaNeedle.Size = new System.Drawing.Size(243, 24);
			this.LayoutItemSchemaNeedle.Text = "Needle: ";
			this.LayoutItemSchemaNeedle.TextSize = new System.Drawing.Size(97, 13);
			// 
			// LayoutItemSchema
			// 
			this.LayoutItemSchema.Control = this.ComboBoxSchema;
			this.LayoutItemSchema.Location = new System.Drawing.Point(0, 48);
			this.LayoutItemSchema.Name = "LayoutItemSchema";
			this.LayoutItemSchema.Size = new System.Drawing.Size(243, 24);
			this.LayoutItemSchema.Text = "Schema: ";
			this.LayoutItemSchema.TextSize = new System.Drawing.Size(97, 13);
			// 
			// LayoutItemRangeBarLocation
			// 
			this.LayoutItemRangeBarLocation.Control = this.ComboBoxRangeLocation;
			this.LayoutItemRangeBarLocation.Location = new System.Drawing.Point(243, 48);
			this.LayoutItemRangeBarLocation.Name = "LayoutItemRangeBarLocation";
			this.LayoutItemRangeBarLocation.Size = new System.Drawing.Size(249, 24);
			this.LayoutItemRangeBarLocation.Text = "Range Bar Location:";
			this.LayoutItemRangeBarLocation.TextSize = new System.Drawing.Size(97, 13);
			// 
			// LayoutGroupRange1
			// 
			this.LayoutGroupRange1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1});
			this.LayoutGroupRange1.Location = new System.Drawing.Point(0, 117);
			this.LayoutGroupRange1.Name = "LayoutGroupRange1";
			this.LayoutGroupRange1.Size = new System.Drawing.Size(256, 193);
			this.LayoutGroupRange1.Text = "Range 1";
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.Range1Control;
			this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Size = new System.Drawing.Size(232, 148);
			this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem1.TextVisible = false;
			// 
			// LayoutGroupRange2
			// 
			this.LayoutGroupRange2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2});
			this.LayoutGroupRange2.Location = new System.Drawing.Point(256, 117);
			this.LayoutGroupRange2.Name = "LayoutGroupRange2";
			this.LayoutGroupRange2.Size = new System.Drawing.Size(260, 193);
			this.LayoutGroupRange2.Text = "Range 2";
			// 
			// layoutControlItem2
			// 
			this.layoutControlItem2.Control = this.Range2Control;
			this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Size = new System.Drawing.Size(236, 148);
			this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem2.TextVisible = false;
			// 
			// LayoutGroupRange3
			// 
			this.LayoutGroupRange3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3});
			this.LayoutGroupRange3.Location = new System.Drawing.Point(0, 310);
			this.LayoutGroupRange3.Name = "LayoutGroupRange3";
			this.LayoutGroupRange3.Size = new System.Drawing.Size(256, 193);
			this.LayoutGroupRange3.Text = "Range 3";
			// 
			// layoutControlItem3
			// 
			this.layoutControlItem3.Control = this.Range3Control;
			this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem3.Name = "layoutControlItem3";
			this.layoutControlItem3.Size = new System.Drawing.Size(232, 148);
			this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem3.TextVisible = false;
			// 
			// LayoutGroupRange4
			// 
			this.LayoutGroupRange4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem4});
			this.LayoutGroupRange4.Location = new System.Drawing.Point(256, 310);
			this.LayoutGroupRange4.Name = "LayoutGroupRange4";
			this.LayoutGroupRange4.Size = new System.Drawing.Size(260, 193);
			this.LayoutGroupRange4.Text = "Range 4";
			// 
			// layoutControlItem4
			// 
			this.layoutControlItem4.Control = this.Range4Control;
			this.layoutControlItem4.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem4.Name = "layoutControlItem4";
			this.layoutControlItem4.Size = new System.Drawing.Size(236, 148);
			this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem4.TextVisible = false;
			// 
			// GaugeColorOptionsUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.layoutControl2);
			this.Name = "GaugeColorOptionsUserControl";
			this.Size = new System.Drawing.Size(553, 476);
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
			this.layoutControl2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ComboBoxRangeLocation.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditRangeBar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditTickMark.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditNeedle.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CheckEditText.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ComboBoxSchema.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupComponents)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemTickMarks)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemText)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemRangeBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemSchemaNeedle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemSchema)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutItemRangeBarLocation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LayoutGroupRange4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
		private DevExpress.XtraLayout.LayoutControl layoutControl2;
		private DevExpress.XtraLayout.LayoutControlGroup Root;
		private DevExpress.XtraLayout.LayoutControlGroup LayoutGroupRange1;
		private DevExpress.XtraLayout.LayoutControlGroup LayoutGroupRange2;
		private DevExpress.XtraLayout.LayoutControlGroup LayoutGroupRange3;
		private DevExpress.XtraLayout.LayoutControlGroup LayoutGroupRange4;
		private DevExpress.XtraLayout.LayoutControlGroup LayoutGroupComponents;
		private DevExpress.XtraLayout.LayoutControlItem LayoutItemRangeBar;
		private GaugeColorControl Range4Control;
		private GaugeColorControl Range3Control;
		private GaugeColorControl Range2Control;
		private GaugeColorControl Range1Control;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
		private DevExpress.XtraEditors.CheckEdit CheckEditTickMark;
		private DevExpress.XtraEditors.CheckEdit CheckEditNeedle;
		private DevExpress.XtraEditors.CheckEdit CheckEditText;
		private DevExpress.XtraEditors.ImageComboBoxEdit ComboBoxSchema;
		private DevExpress.XtraLayout.LayoutControlItem LayoutItemSchema;
		private DevExpress.XtraLayout.LayoutControlItem LayoutItemText;
		private DevExpress.XtraLayout.LayoutControlItem LayoutItemSchemaNeedle;
		private DevExpress.XtraLayout.LayoutControlItem LayoutItemTickMarks;
		private DevExpress.XtraEditors.CheckEdit CheckEditRangeBar;
		private DevExpress.XtraEditors.ImageComboBoxEdit ComboBoxRangeLocation;
		private DevExpress.XtraLayout.LayoutControlItem LayoutItemRangeBarLocation;
	}
}
