#if EXL
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors.Repository;
using System.Diagnostics;
#endif
using System;
#if EXL
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    public static class RepositoryItemSpinEditExtension
    {
        public static void UpdateValueRange(this RepositoryItemSpinEdit spinEdit, IModelMemberViewItem memberViewItem)
        {
            if (memberViewItem is IModelViewMemberRangeSettings rangeSettings)
            {
                var MinValueString = rangeSettings.MinValue;
                var MaxValueString = rangeSettings.MaxValue;

                decimal minValue = decimal.MinValue;
                decimal maxValue = decimal.MaxValue;

                if (!string.IsNullOrWhiteSpace(MinValueString))
                {
                    MinValueString = StringUtils.CorrectNumberDecimalSeparator(MinValueString);
                    if (!decimal.TryParse(MinValueString, out minValue))
                    {
                        if (Debugger.IsAttached)
                        {
                            throw new InvalidOperationException(
                                $"Failed to convert the specified MinValue:" +
                                $" {MinValueString} to decimal. Therefore, the application" +
                                $" cannot derive a scope limitation" +
                                $" of the {memberViewItem.PropertyName} property."
                            );
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(MaxValueString))
                {
                    MaxValueString = StringUtils.CorrectNumberDecimalSeparator(MaxValueString);
                    if (!decimal.TryParse(MaxValueString, out maxValue))
                    {
                        if (Debugger.IsAttached)
                        {
                            throw new InvalidOperationException(
                                $"Failed to convert the specified MaxValue:" +
                                $" {MaxValueString} to decimal. Therefore, the application" +
                                $" cannot derive a scope limitation" +
                                $" of the {memberViewItem.PropertyName} property."
                            );
                        }
                    }
                }

                spinEdit.MinValue = minValue;
                spinEdit.MaxValue = maxValue;
            }
        }
    }
}
#endif
