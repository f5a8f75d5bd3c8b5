// Stands in for DevExpress.XtraPivotGrid (the pivot grid control and its fields), written from this project's callers:
// the control keeps its fields, prefilter and options and raises its events; no pivot computation or drawing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Utils;

namespace DevExpress.XtraPivotGrid
{
    public class PivotGridControl : Control, ISupportInitialize
    {
        public PivotGridFieldCollection Fields { get; } = new PivotGridFieldCollection();
        public object DataSource { get; set; }
        public PivotGridControl() { Prefilter = new PivotGridPrefilter { Owner = this }; }
        public PivotGridPrefilter Prefilter { get; }
        public bool ActiveFilterEnabled => Prefilter.Enabled && !ReferenceEquals(Prefilter.Criteria, null);
        public PivotGridOptionsCustomization OptionsCustomization { get; } = new PivotGridOptionsCustomization();

        public List<PivotGridField> GetFieldsByArea(PivotArea area) => Fields.Where(f => f.Area == area && f.Visible).OrderBy(f => f.AreaIndex).ToList();
        public List<string> GetFieldList() => Fields.Select(f => f.FieldName).ToList();
        /// <summary>
        /// Empty in this stub, while DevExpress holds recalculation and redrawing until EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void BeginInit() { }
        public void EndInit() { }

        internal void OnPrefilterChanged() => ActiveFilterCriteriaChanged?.Invoke(this, EventArgs.Empty);

        public event EventHandler ActiveFilterCriteriaChanged;
        /// <summary>
        /// Declared but never raised in this stub; DevExpress raises FieldAreaChanging when a field
        /// is moved to another area and PopupMenuShowing before a context menu opens.
        /// </summary>
        public event PivotAreaChangingEventHandler FieldAreaChanging;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
    }

    public class PivotGridPrefilter
    {
        CriteriaOperator criteria;
        public PivotGridControl Owner { get; internal set; }
        public bool Enabled { get; set; } = true;
        public CriteriaOperator Criteria { get => criteria; set { criteria = value; Owner?.OnPrefilterChanged(); } }
        public string CriteriaString { get => criteria?.ToString(); set => Criteria = CriteriaOperator.Parse(value); }
    }

    public class PivotGridOptionsCustomization
    {
        public AllowHideFieldsType AllowHideFields { get; set; }
    }

    public class PivotGridField : Component
    {
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public PivotArea Area { get; set; }
        public int AreaIndex { get; set; } = -1;
        public bool Visible { get; set; } = true;
        public Type DataType { get; set; } = typeof(object);
        public string EmptyCellText { get; set; }
        public string EmptyValueText { get; set; }
        public FormatInfo CellFormat { get; } = new FormatInfo();
        public FormatInfo ValueFormat { get; } = new FormatInfo();
        public FormatInfo TotalCellFormat { get; } = new FormatInfo();
        public FormatInfo TotalValueFormat { get; } = new FormatInfo();
        public FormatInfo GrandTotalCellFormat { get; } = new FormatInfo();
    }

    public class PivotGridFieldCollection : Collection<PivotGridField>
    {
        public PivotGridField Add(string fieldName, PivotArea area) { var f = new PivotGridField { FieldName = fieldName, Caption = fieldName, Area = area }; Add(f); return f; }
    }

    public class PivotAreaChangingEventArgs : EventArgs
    {
        public PivotAreaChangingEventArgs(PivotGridField field, PivotArea newArea) { Field = field; NewArea = newArea; }
        public PivotGridField Field { get; }
        public PivotArea NewArea { get; }
        public bool Allow { get; set; } = true;
    }

    public delegate void PivotAreaChangingEventHandler(object sender, PivotAreaChangingEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(PivotGridMenuType menuType, DevExpress.Utils.Menu.DXPopupMenu menu) { MenuType = menuType; Menu = menu; }
        public PivotGridMenuType MenuType { get; }
        public DevExpress.Utils.Menu.DXPopupMenu Menu { get; }
        public bool Allow { get; set; } = true;
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public enum PivotArea { RowArea, ColumnArea, FilterArea, DataArea }
    public enum PivotGridMenuType { Header, HeaderArea }
    public enum AllowHideFieldsType { Never, Always }
}
