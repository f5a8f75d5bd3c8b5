using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.UI.Alert
{
    /// <summary>
    /// Everything an alert shows: caption, text, level or image, buttons and the click action.
    /// Shown through <see cref="XafTemplates.IAlertControlSupported"/>.
    /// </summary>
    public class ElrivioAlertInfo
    {
        /// <summary>
        /// Longest caption an alert form shows; longer captions throw when the length check is on.
        /// </summary>
        public const int DefaultMaxCaptionLength = 37;

        /// <summary>
        /// Longest text an alert form shows; longer texts throw when the length check is on.
        /// </summary>
        public const int DefaultMaxTextLength = 312;

        /// <summary>
        /// Caption (title) of the alert.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Text of the alert.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Text shown while the mouse is over the alert; null shows Text.
        /// </summary>
        public string HotTrackedText { get; set; }

        /// <summary>
        /// Level of the alert, which picks the image when ImageName is not set.
        /// </summary>
        public ElrivioAlertLevel Level { get; set; } = ElrivioAlertLevel.Information;

        /// <summary>
        /// Name of the image shown instead of the level's image.
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// Action run when the alert is clicked; null makes the alert not clickable.
        /// </summary>
        public Action Action { get; set; }

        /// <summary>
        /// Whether a click on the alert closes it.
        /// </summary>
        public bool AutoCloseFormOnClick { get; set; } = true;

        /// <summary>
        /// How long the alert stays, in milliseconds; zero or less leaves the host's default.
        /// </summary>
        public int AutoFormDelay { get; set; }

        /// <summary>
        /// Whether Text holds HTML.
        /// </summary>
        public bool IsHtml { get; set; }

        public int MaxCaptionLength { get; set; } = DefaultMaxCaptionLength;

        public int MaxTextLength { get; set; } = DefaultMaxTextLength;

        /// <summary>
        /// Buttons shown on the alert, in order.
        /// </summary>
        public List<ElrivioAlertButton> Buttons { get; } = new List<ElrivioAlertButton>();

        public ElrivioAlertInfo(string caption, string text)
        {
            Caption = caption;
            Text = text;
        }

        public ElrivioAlertInfo(string caption, string text, ElrivioAlertLevel level)
            : this(caption, text)
        {
            Level = level;
        }

        public static ElrivioAlertInfo CreateError(string caption, string text)
        {
            return new ElrivioAlertInfo(caption, text, ElrivioAlertLevel.Error);
        }

        public static ElrivioAlertInfo CreateWarning(string text)
        {
            return CreateWarning(string.Empty, text);
        }

        public static ElrivioAlertInfo CreateWarning(string caption, string text)
        {
            return new ElrivioAlertInfo(caption, text, ElrivioAlertLevel.Warning);
        }

        public static ElrivioAlertInfo CreateInfo(string text)
        {
            return CreateInfo(string.Empty, text);
        }

        public static ElrivioAlertInfo CreateInfo(string caption, string text)
        {
            return new ElrivioAlertInfo(caption, text, ElrivioAlertLevel.Information);
        }

        public static ElrivioAlertInfo CreateSuccess(string text)
        {
            return new ElrivioAlertInfo(string.Empty, text, ElrivioAlertLevel.Success);
        }
    }
}
