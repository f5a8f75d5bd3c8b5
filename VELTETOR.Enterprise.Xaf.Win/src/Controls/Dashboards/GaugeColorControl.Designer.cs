namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

partial class GaugeColorControl
{
    private System.ComponentModel.IContainer components = null;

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
        this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        this.CheckEditEnabled = new DevExpress.XtraEditors.CheckEdit();
        this.ToEdit = new DevExpress.XtraEditors.SpinEdit();
        this.FromEdit = new DevExpress.XtraEditors.SpinEdit();
        this.ValueEdit = new DevExpress.XtraEditors.SpinEdit();
        this.ComboBoxFiltr = new DevExpress.XtraEditors.ImageComboBoxEdit();
        this.ColorPickEdit = new DevExpress.XtraEditors.ColorPickEdit();
        this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
        this.LayoutItemColor = new DevExpress.XtraLayout.LayoutControlItem();
        this.LayoutItemFilter = new DevExpress.XtraLayout.LayoutControlItem();
        this.LayoutItemValue = new DevExpress.XtraLayout.LayoutControlItem();
        this.LayoutItemFrom = new DevExpress.XtraLayout.LayoutControlItem();
        this.LayoutItemTo = new DevExpress.XtraLayout.LayoutControlItem();
        this.LayoutItemEnabled = new DevExpress.XtraLayout.LayoutControlItem();
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.CheckEditEnabled.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ToEdit.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.FromEdit.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ValueEdit.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ComboBoxFiltr.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.ColorPickEdit.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemColor)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemFilter)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemValue)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemFrom)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemTo)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemEnabled)).BeginInit();
        this.SuspendLayout();
        // 
        // layoutControl1
        // 
        this.layoutControl1.Controls.Add(this.CheckEditEnabled);
        this.layoutControl1.Controls.Add(this.ToEdit);
        this.layoutControl1.Controls.Add(this.FromEdit);
        this.layoutControl1.Controls.Add(this.ValueEdit);
        this.layoutControl1.Controls.Add(this.ComboBoxFiltr);
        this.layoutControl1.Controls.Add(this.ColorPickEdit);
        this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.layoutControl1.Location = new System.Drawing.Point(0, 0);
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.Root = this.Root;
        this.layoutControl1.Size = new System.Drawing.Size(200, 140);
        this.layoutControl1.TabIndex = 0;
        this.layoutControl1.Text = "layoutControl1";
        // 
        // CheckEditEnabled
        // 
        this.CheckEditEnabled.Location = new System.Drawing.Point(59, 2);
        this.CheckEditEnabled.Name = "CheckEditEnabled";
        this.CheckEditEnabled.Properties.Caption = "";
        this.CheckEditEnabled.Size = new System.Drawing.Size(122, 20);
        this.CheckEditEnabled.StyleController = this.layoutControl1;
        this.CheckEditEnabled.TabIndex = 9;
        // 
        // ToEdit
        // 
        this.ToEdit.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
        this.ToEdit.Location = new System.Drawing.Point(59, 122);
        this.ToEdit.Name = "ToEdit";
        this.ToEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.ToEdit.Properties.MaskSettings.Set("mask", "n");
        this.ToEdit.Size = new System.Drawing.Size(122, 20);
        this.ToEdit.StyleController = this.layoutControl1;
        this.ToEdit.TabIndex = 8;
        // 
        // FromEdit
        // 
        this.FromEdit.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
        this.FromEdit.Location = new System.Drawing.Point(59, 98);
        this.FromEdit.Name = "FromEdit";
        this.FromEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.FromEdit.Properties.MaskSettings.Set("mask", "n");
        this.FromEdit.Size = new System.Drawing.Size(122, 20);
        this.FromEdit.StyleController = this.layoutControl1;
        this.FromEdit.TabIndex = 7;
        // 
        // ValueEdit
        // 
        this.ValueEdit.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
        this.ValueEdit.Location = new System.Drawing.Point(59, 74);
        this.ValueEdit.Name = "ValueEdit";
        this.ValueEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.ValueEdit.Properties.MaskSettings.Set("mask", "n");
        this.ValueEdit.Size = new System.Drawing.Size(122, 20);
        this.ValueEdit.StyleController = this.layoutControl1;
        this.ValueEdit.TabIndex = 6;
        // 
        // ComboBoxFiltr
        // 
        this.ComboBoxFiltr.Location = new System.Drawing.Point(59, 50);
        this.ComboBoxFiltr.Name = "ComboBoxFiltr";
        this.ComboBoxFiltr.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.ComboBoxFiltr.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        this.ComboBoxFiltr.Size = new System.Drawing.Size(122, 20);
        this.ComboBoxFiltr.StyleController = this.layoutControl1;
        this.ComboBoxFiltr.TabIndex = 5;
        // 
        // ColorPickEdit
        // 
        this.ColorPickEdit.EditValue = System.Drawing.Color.Empty;
        this.ColorPickEdit.Location = new System.Drawing.Point(59, 26);
        this.ColorPickEdit.Name = "ColorPickEdit";
        this.ColorPickEdit.Properties.AutomaticColor = System.Drawing.Color.Black;
        this.ColorPickEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.ColorPickEdit.Size = new System.Drawing.Size(122, 20);
        this.ColorPickEdit.StyleController = this.layoutControl1;
        this.ColorPickEdit.TabIndex = 4;
        // 
        // Root
        // 
        this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        this.Root.GroupBordersVisible = false;
        this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
        this.LayoutItemColor,
        this.LayoutItemFilter,
        this.LayoutItemValue,
        this.LayoutItemFrom,
        this.LayoutItemTo,
        this.LayoutItemEnabled});
        this.Root.Name = "Root";
        this.Root.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
        this.Root.Size = new System.Drawing.Size(183, 144);
        this.Root.TextVisible = false;
        // 
        // LayoutItemColor
        // 
        this.LayoutItemColor.Control = this.ColorPickEdit;
        this.LayoutItemColor.Location = new System.Drawing.Point(0, 24);
        this.LayoutItemColor.Name = "LayoutItemColor";
        this.LayoutItemColor.Size = new System.Drawing.Size(183, 24);
        this.LayoutItemColor.Text = "Color: ";
        this.LayoutItemColor.TextSize = new System.Drawing.Size(45, 13);
        // 
        // LayoutItemFilter
        // 
        this.LayoutItemFilter.Control = this.ComboBoxFiltr;
        this.LayoutItemFilter.Location = new System.Drawing.Point(0, 48);
        this.LayoutItemFilter.Name = "LayoutItemFilter";
        this.LayoutItemFilter.Size = new System.Drawing.Size(183, 24);
        this.LayoutItemFilter.Text = "Filter: ";
        this.LayoutItemFilter.TextSize = new System.Drawing.Size(45, 13);
        // 
        // LayoutItemValue
        // 
        this.LayoutItemValue.Control = this.ValueEdit;
        this.LayoutItemValue.Location = new System.Drawing.Point(0, 72);
        this.LayoutItemValue.Name = "LayoutItemValue";
        this.LayoutItemValue.Size = new System.Drawing.Size(183, 24);
        this.LayoutItemValue.Text = "Value: ";
        this.LayoutItemValue.TextSize = new System.Drawing.Size(45, 13);
        // 
        // LayoutItemFrom
        // 
        this.LayoutItemFrom.Control = this.FromEdit;
        this.LayoutItemFrom.Location = new System.Drawing.Point(0, 96);
        this.LayoutItemFrom.Name = "LayoutItemFrom";
        this.LayoutItemFrom.Size = new System.Drawing.Size(183, 24);
        this.LayoutItemFrom.Text = "From: ";
        this.LayoutItemFrom.TextSize = new System.Drawing.Size(45, 13);
        // 
        // LayoutItemTo
        // 
        this.LayoutItemTo.Control = this.ToEdit;
        this.LayoutItemTo.Location = new System.Drawing.Point(0, 120);
        this.LayoutItemTo.Name = "LayoutItemTo";
        this.LayoutItemTo.Size = new System.Drawing.Size(183, 24);
        this.LayoutItemTo.Text = "To: ";
        this.LayoutItemTo.TextSize = new System.Drawing.Size(45, 13);
        // 
        // LayoutItemEnabled
        // 
        this.LayoutItemEnabled.Control = this.CheckEditEnabled;
        this.LayoutItemEnabled.Location = new System.Drawing.Point(0, 0);
        this.LayoutItemEnabled.Name = "LayoutItemEnabled";
        this.LayoutItemEnabled.Size = new System.Drawing.Size(183, 24);
        this.LayoutItemEnabled.Text = "Enabled: ";
        this.LayoutItemEnabled.TextSize = new System.Drawing.Size(45, 13);
        // 
        // GaugeColorControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.layoutControl1);
        this.Name = "GaugeColorControl";
        this.Size = new System.Drawing.Size(200, 140);
        ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.CheckEditEnabled.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ToEdit.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.FromEdit.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ValueEdit.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ComboBoxFiltr.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.ColorPickEdit.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemColor)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemFilter)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemValue)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemFrom)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemTo)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.LayoutItemEnabled)).EndInit();
        this.ResumeLayout(false);
    }

    private DevExpress.XtraLayout.LayoutControl layoutControl1;
    private DevExpress.XtraEditors.ColorPickEdit ColorPickEdit;
    private DevExpress.XtraLayout.LayoutControlGroup Root;
    private DevExpress.XtraLayout.LayoutControlItem LayoutItemColor;
    private DevExpress.XtraEditors.ImageComboBoxEdit ComboBoxFiltr;
    private DevExpress.XtraLayout.LayoutControlItem LayoutItemFilter;
    private DevExpress.XtraEditors.SpinEdit ToEdit;
    private DevExpress.XtraEditors.SpinEdit FromEdit;
    private DevExpress.XtraEditors.SpinEdit ValueEdit;
    private DevExpress.XtraLayout.LayoutControlItem LayoutItemValue;
    private DevExpress.XtraLayout.LayoutControlItem LayoutItemFrom;
    private DevExpress.XtraLayout.LayoutControlItem LayoutItemTo;
    private DevExpress.XtraEditors.CheckEdit CheckEditEnabled;
    private DevExpress.XtraLayout.LayoutControlItem LayoutItemEnabled;
}
