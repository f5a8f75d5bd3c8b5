/*
 * Settings for a clock control: a time-zone offset, a display format string and the font for the
 * clock text.
 */
namespace VELTETOR.Enterprise.UI.Controls
{
    public interface IDigitalClock
    {
        #region Properties
        TimeSpan TimeZoneOffset { get; set; }

        #endregion


        string DisplayFormat { get; set; }

        System.Drawing.Font ClockTextFont { get; set; }
    }
}
