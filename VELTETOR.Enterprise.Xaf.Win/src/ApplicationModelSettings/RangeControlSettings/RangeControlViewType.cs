/*
 * Range control view types spaced by ten, with Disabled as the zero value.
 */
namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.RangeControlSettings
{
    public enum RangeControlViewType
    {
        Disabled = 0,
        Hourly = 10,
        Daily = 20,
        Weekly = 30,
        Monthly = 40,
        Quarterly = 50,
        Yearly = 60
    }
}
