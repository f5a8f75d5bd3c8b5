/*
 * Holds the application-wide range control defaults placed under Application.Options; the list
 * view settings node computes its SchedulerViewType, day offsets, start-at-today flag and choice
 * lists from these values. None of these properties has a calculator, so each value is its
 * DefaultValue until set in the model.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings
{
    public interface IModelRangeControlModuleSettings : IModelNode
    {
        [Category("Appearance")]
        [DefaultValue(RangeControlViewType.Daily)]
        [Description("Default view type of the RangeControl")]
        RangeControlViewType SchedulerViewType { get; set; }

        /// <summary>
        /// Days relative to now: the defaults -365 and 30 give a window from a year back to thirty
        /// days ahead, and the start offset is meant to stay below the end offset.
        /// </summary>
        [Category("Appearance")]
        [Description("Dolní hranice časového intervalu - záporné číslo - počet dní, které se mají odečíst od aktuálniho času v kterém se bude možno pohybovat při filtrováni. Napr. defaultni hodnota -365 znamená rok zpátky. StartRangeOffsetInDays musí být menší než EndtRangeOffsetInDays")]
        [DefaultValue(-365)]
        int StartRangeOffsetInDays { get; set; }

        [Category("Appearance")]
        [Description("Horná hranice časového intervalu - počet dní, které se mají příčíst k aktuálnimu času v kterém se bude možno pohybovat při filtrováni.")]
        [DefaultValue(30)]
        int EndRangeOffsetInDays { get; set; }




        [Category("Appearance")]
        [Description("Set Today after range control is shown.")]
        [DefaultValue(true)]
        bool SetRangeControlToTodayAfterStart { get; set; }




        [Category("Appearance")]
        [Description("Zobrazení signle choice akce pro vybrání typu zobrazení, které se použije v Ragne Controlu")]
        [DefaultValue(true)]
        bool CanUserSelectViewType { get; set; }

        /// <summary>
        /// A lone star offers every RangeControlViewType; names after the star are excluded, as in
        /// the list view default '*, Hourly'.
        /// </summary>
        [Category("Appearance")]
        [Description("Má význam pouze pokud je povoleno 'CanUserSelectViewType'. Jedná se o možnost měnit typ zrazení v Range Controlu. Typy lze vybrat stejným způsobem jako u DX TargetItems - Ty které jsou viditelné oddělené čárkou, nebo * všcheno kromě ty, které jsou oddělené čárkou.")]
        [DefaultValue("*")]
        string AvailableSchedulerViewTypes { get; set; }


        [Category("Appearance")]
        [Description("Zobrazení signle choice akce pro vybrání data, které se použije v Ragne Controlu")]
        [DefaultValue(true)]
        bool CanUserSelectDate { get; set; }


        /// <summary>
        /// Excludes DateSafelyDeleted and DateUpdate from the date properties the user may pick;
        /// matters only while CanUserSelectDate is on.
        /// </summary>
        [Category("Appearance")]
        [Description("Má význam pouze pokud je povoleno 'CanUserSelectDate'. Jedná se o možnost filtrovat zobrazené datumové vlastnosti. Vlastnosti lze vybrat stejným způsobem jako u DX TargetItems - Ty které jsou viditelné oddělené čárkou, nebo * všcheno kromě ty, které jsou oddělené čárkou.")]
        [DefaultValue("*, DateSafelyDeleted, DateUpdate")]
        string SelectionDateItems { get; set; }
    }
}
