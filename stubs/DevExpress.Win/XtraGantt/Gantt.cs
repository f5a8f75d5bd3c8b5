// Stands in for DevExpress.XtraGantt (the Gantt chart control, a tree list with a chart), written from this project's
// callers: the field mappings and options are kept; no chart is drawn.
using DevExpress.Utils;

namespace DevExpress.XtraGantt
{
    public class GanttControl : DevExpress.XtraTreeList.TreeList
    {
        /// <summary>
        /// These mappings are only stored; unlike the DevExpress GanttControl, nothing reads them,
        /// so no task bars, progress or dependency links are built from the data.
        /// </summary>
        public GanttControlTreeListMappings TreeListMappings { get; } = new GanttControlTreeListMappings();
        public GanttControlChartMappings ChartMappings { get; } = new GanttControlChartMappings();
        public GanttControlOptionsCustomization OptionsCustomization { get; } = new GanttControlOptionsCustomization();
        public new GanttControlOptionsView OptionsView { get; } = new GanttControlOptionsView();
        public new GanttControlOptionsBehavior OptionsBehavior { get; } = new GanttControlOptionsBehavior();
        public int SplitterPosition { get; set; }
    }

    public class GanttControlTreeListMappings
    {
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
    }

    public class GanttControlChartMappings
    {
        public string TextFieldName { get; set; }
        public string StartDateFieldName { get; set; }
        public string FinishDateFieldName { get; set; }
        public string ProgressFieldName { get; set; }
        public string DurationFieldName { get; set; }
        public string PredecessorsFieldName { get; set; }
        public string BaselineStartDateFieldName { get; set; }
        public string BaselineFinishDateFieldName { get; set; }
    }

    public class GanttControlOptionsCustomization
    {
        public DefaultBoolean AllowModifyProgress { get; set; }
    }

    public class GanttControlOptionsView : DevExpress.XtraTreeList.TreeListOptionsView
    {
        public bool ShowBaselines { get; set; }
        public bool ShowAutoFilterRow { get; set; }
    }

    public class GanttControlOptionsBehavior : DevExpress.XtraTreeList.TreeListOptionsBehavior
    {
        public bool AutoPopulateColumns { get; set; } = true;
        public DefaultBoolean UpdateDependentTaskProgress { get; set; }
    }
}
