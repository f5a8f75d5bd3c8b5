/*
 * Holds one list view node's range control settings: whether the control is on, its view type, the
 * day window around now, the date property to filter, the last picked range, and which view types
 * and date properties the user may choose. Most properties carry a ModelValueCalculator that reads
 * the matching value from RangeControlModuleSettings under Application.Options, so app-wide
 * defaults flow down and a value set here overrides them for this view only.
 * IsRangeControlModuleEnabled, PropertyName and the two selected dates have no calculator and live
 * only on this node.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings
{


    public interface IModelRangeControlModuleListViewSettings : IModelNode
    {
        

        /// <summary>
        /// With no calculator and a false default, the range control stays off for a view until
        /// this node turns it on.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Enable or disable RangeControl for current view")]
        bool IsRangeControlModuleEnabled { get; set; }

        /// <summary>
        /// The path is built with nameof, so renaming a property of the options interfaces updates
        /// it instead of leaving a stale string; the options value applies until this node sets its
        /// own.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(RangeControlViewType.Daily)]
        [Description("Default view type of the RangeControl")]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.SchedulerViewType))]
        RangeControlViewType SchedulerViewType { get; set; }

        /// <summary>
        /// Offsets count days from the current time: with -365 and 30 the user can move from a year
        /// back to thirty days ahead, and start must stay below end.
        /// </summary>
        [Category("Appearance")]
        [Description("Dolní hranice časového intervalu - záporné číslo - počet dní, které se mají odečíst od aktuálniho času v kterém se bude možno pohybovat při filtrováni. Napr. defaultni hodnota -365 znamená rok zpátky. StartRangeOffsetInDays musí být menší než EndtRangeOffsetInDays")]
        [DefaultValue(-365)]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.StartRangeOffsetInDays))]
        int StartRangeOffsetInDays { get; set; }

        [Category("Appearance")]
        [Description("Horná hranice časového intervalu - počet dní, které se mají příčíst k aktuálnimu času v kterém se bude možno pohybovat při filtrováni.")]
        [DefaultValue(30)]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.EndRangeOffsetInDays))]
        int EndRangeOffsetInDays { get; set; }

        /// <summary>
        /// With no default or calculator these stay null until a range is stored on this node; they
        /// are ignored while SetRangeControlToTodayAfterStart is true.
        /// </summary>
        [Category("Appearance")]
        [Description("Last range Start selected by user. This property is ignored whem SetRangeControlToTodayAfterStart == true")]
        DateTime? SelectedStartRangeDate { get; set; }


        [Category("Appearance")]
        [Description("Last range End selected by user. This property is ignored whem SetRangeControlToTodayAfterStart == true")]
        DateTime? SelectedEndRangeDate { get; set; }



        /// <summary>
        /// Not calculated from the options node, so each view names its own date property; unset
        /// views use DateInsert.
        /// </summary>
        [Category("Appearance")]
        [Description("Default date time property name to filter data.")]
        [DefaultValue("DateInsert")]
        string PropertyName { get; set; }

        [Category("Appearance")]
        [Description("Set Today after range control is shown.")]
        [DefaultValue(true)]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.SetRangeControlToTodayAfterStart))]
        bool SetRangeControlToTodayAfterStart { get; set; }




        [Category("Appearance")]
        [Description("Zobrazení signle choice akce pro vybrání typu zobrazení, které se použije v Ragne Controlu")]
        [DefaultValue(true)]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.CanUserSelectViewType))]
        bool CanUserSelectViewType { get; set; }

        /// <summary>
        /// The star means every view type and names after it are removed, so '*, Hourly' offers
        /// every RangeControlViewType except Hourly; used only while CanUserSelectViewType is on.
        /// </summary>
        [Category("Appearance")]
        [Description("Má význam pouze pokud je povoleno 'CanUserSelectViewType'. Jedná se o možnost měnit typ zrazení v Range Controlu. Typy lze vybrat stejným způsobem jako u DX TargetItems - Ty které jsou viditelné oddělené čárkou, nebo * všcheno kromě ty, které jsou oddělené čárkou.")]
        [DefaultValue("*, Hourly")]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.AvailableSchedulerViewTypes))]
        string AvailableSchedulerViewTypes { get; set; }


        [Category("Appearance")]
        [Description("Zobrazení signle choice akce pro vybrání data, které se použije v Ragne Controlu")]
        [DefaultValue(true)]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.CanUserSelectDate))]
        bool CanUserSelectDate { get; set; }

        /// <summary>
        /// Same list syntax: this default offers every date property except DateSafelyDeleted and
        /// DateUpdate, and matters only while CanUserSelectDate is on.
        /// </summary>
        [Category("Appearance")]
        [Description("Má význam pouze pokud je povoleno 'CanUserSelectDate'. Jedná se o možnost filtrovat zobrazené datumové vlastnosti. Vlastnosti lze vybrat stejným způsobem jako u DX TargetItems - Ty které jsou viditelné oddělené čárkou, nebo * všcheno kromě ty, které jsou oddělené čárkou.")]
        [DefaultValue("*, DateSafelyDeleted, DateUpdate")]
        [ModelValueCalculator("Application.Options", typeof(IModelRangeControlModuleOptions), nameof(IModelRangeControlModuleOptions.RangeControlModuleSettings) + "." + nameof(IModelRangeControlModuleSettings.SelectionDateItems))]
        string SelectionDateItems { get; set; }
    }

}
