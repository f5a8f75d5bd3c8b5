/*
 * Helpers for DevExpress WinForms dashboards: they read a measure's value either from a
 * calculated-field expression in the dashboard definition or from live viewer data, find data
 * items by component name, and open a detail view for the record under a double-click.
 * TryShowRecordOnDoubleClick depends on the viewer-data reader. The clicked slice must carry a
 * measure "Id" that parses as a Guid and a measure "DataType" that Type.GetType can resolve. If
 * any step fails, it returns without showing anything.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using DevExpress.XtraEditors;
using DevExpress.DashboardCommon;
using DevExpress.DashboardCommon.ViewerData;
using DevExpress.DashboardWin;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;

namespace VELTETOR.Enterprise
{
    public static class DashboardExtension
    {
        public static string GetStringValueFromMeasure(this DataDashboardItem item, string valueName)
        {
            // Picks the first measure whose Name matches.
            Measure measure = item.GetMeasures()?.FirstOrDefault(x => x.Name == valueName);

            if (measure != null)
            {
                // The measure's DataMember must name a calculated field. Measures bound to
                // ordinary columns give null.
                CalculatedField calculatedField = item.DataSource?.CalculatedFields?.FirstOrDefault(x => x.Name == measure.DataMember);
                if (!string.IsNullOrWhiteSpace(calculatedField?.Expression))
                {
                    // Strips a surrounding pair of single quotes from a literal expression.
                    // Example: "'Order'" (length 7) gives start 1 and length 7-1-1=5, so the
                    // result is "Order". "'abc" gives start 1 and length 3, so the result is
                    // "abc". A lone "'" is returned as is.
                    int start = calculatedField.Expression.Length > 1 && calculatedField.Expression.StartsWith('\'') ? 1 : 0;
                    int length = start > 0 && calculatedField.Expression.Length > 1 && calculatedField.Expression.EndsWith('\'') ? calculatedField.Expression.Length - 1 - start : calculatedField.Expression.Length - start;

                    return calculatedField.Expression.Substring(start, length);
                }
            }
            
            // Null for a string.
            return default;
        }

        public static string GetStringValueFromMeasure(this MultiDimensionalData data, string valueName)
        {
            // SingleOrDefault throws if two measures share the same name.
            MeasureDescriptor measure = data.GetMeasures()?.SingleOrDefault(item => item.Name == valueName);

            if (measure != null)
            {
                MeasureValue value = data.GetValue(measure);
                if (value != null && value.Value != null)
                {
                    return value.Value.ToString();
                }                
            }

            return null;
        }

        public static DataDashboardItem FindDashboardItem(this Dashboard dashboard, string componentName)
        {
            // A matching item that is not a DataDashboardItem yields null.
            return dashboard.Items.FirstOrDefault(item => item.ComponentName == componentName) as DataDashboardItem;
        }

        public static void TryShowRecordOnDoubleClick(this DashboardViewer viewer, XafApplication application, DashboardItemMouseActionEventArgs e)
        {
            // Null when the click did not land on a data point; in that case nothing happens.
            var axisPoint = e.GetAxisPoint();
            if (axisPoint != null)
            {
                // The slice narrows the data to the clicked point, so the measure values belong to
                // that one record.
                var data = e.Data.GetSlice(axisPoint);

                if (Guid.TryParse(data.GetStringValueFromMeasure("Id"), out Guid id))
                {
                    string typeName = data.GetStringValueFromMeasure("DataType");
                    // With throwOnError false, a name that cannot be resolved gives null rather
                    // than an exception.
                    Type type = typeName != null ? Type.GetType(typeName, false) : null;
                    if (type != null)
                    {
                        var os = application.CreateElrivioObjectSpace();
                        var obj = os.GetObjectByIdentifier(type, id);

                        if (obj != null)
                        {
                            var options = new ShowViewParameters();
                            options.CreatedView = application.CreateDetailView(os, obj, true);
                            // The source has no frame and no action.
                            application.ShowViewStrategy.ShowView(options, new ShowViewSource(null, null));
                        }
                    }
                }
            }
        }
    }
}
