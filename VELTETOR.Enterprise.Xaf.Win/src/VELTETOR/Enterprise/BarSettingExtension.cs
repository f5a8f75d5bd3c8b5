/*
 * Stores the layout of an XtraBars toolbar (dock column, dock row, visibility and offset) in an
 * application model node named after the bar's BarName, and reads that layout back. Save, load and
 * reset all reach the nodes through application.Options cast to IModelBarSettingsExtension. When
 * Options does not implement that interface, save and reset do nothing and load returns null. Load
 * creates a missing node from the bar's current state, so the first load seeds the model.
 */
using System;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraBars;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings;

namespace VELTETOR.Enterprise
{
    public static class BarSettingExtension
    {
        private static void GuardApplication(IModelApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("The application model object implementing 'DevExpress.ExpressApp.Model.IModelApplication' was not defined!");
            }
        }

        private static void GuardBar(Bar bar)
        {
            if (bar == null)
            {
                throw new ArgumentNullException("Bar or ToolBar was not defined !");
            }
        }

        public static void ResetBarSettingInApplicationModel(this IModelApplication application)
        {
            GuardApplication(application);

            if (application.Options is IModelBarSettingsExtension settings)
            {
                if (settings.BarSettings != null)
                {
                    settings.BarSettings.ClearNodes();
                }
            }
        }

        public static void SaveBarSettingToApplicationModel(this IModelApplication application, Bar bar)
        {
            // Visibility is taken from the bar as it is now; the other overload lets a caller
            // store a visibility that differs from the bar's current state.
            SaveBarSettingToApplicationModel(application, bar, bar.Visible);
        }

        public static void SaveBarSettingToApplicationModel(this IModelApplication application, Bar bar, bool visible)
        {
            GuardApplication(application);
            GuardBar(bar);

            if (application.Options is IModelBarSettingsExtension settings)
            {
                if (settings.BarSettings != null)
                {
                    // Nodes are keyed by BarName, so two bars with the same BarName share one
                    // stored setting.
                    IModelBarSetting setting = settings.BarSettings.GetNode(bar.BarName) as IModelBarSetting;

                    if (setting == null)
                    {
                        // The first save for a bar creates its node; later saves overwrite the
                        // same node.
                        setting = settings.BarSettings.AddNode<IModelBarSetting>(bar.BarName);
                    }

                    setting.Name = bar.BarName;

                    setting.DockCol = bar.DockCol;

                    setting.DockRow = bar.DockRow;

                    setting.Visible = visible;

                    setting.Offset = bar.Offset;
                }
            }
        }

        public static IModelBarSetting LoadBarSettingFromApplicationModel(this IModelApplication application, Bar bar)
        {
            GuardApplication(application);
            GuardBar(bar);

            IModelBarSetting setting = null;

            if (application.Options is IModelBarSettingsExtension settings)
            {
                setting = settings.BarSettings.GetNode(bar.BarName) as IModelBarSetting;

                // Only a missing node is seeded from the bar. An existing node is returned
                // unchanged and is not applied to the bar here, so the caller must copy its values
                // onto the bar.
                if (setting == null)
                {
                    setting = settings.BarSettings.AddNode<IModelBarSetting>(bar.BarName);

                    setting.Name = bar.BarName;

                    setting.DockCol = bar.DockCol;

                    setting.DockRow = bar.DockRow;

                    setting.Visible = bar.Visible;

                    setting.Offset = bar.Offset;
                }
            }

            // Null when Options lacks the bar-settings extension.
            return setting;
        }
    }
}
