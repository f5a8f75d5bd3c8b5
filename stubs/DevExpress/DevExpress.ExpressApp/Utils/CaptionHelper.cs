// Stands in for DevExpress.ExpressApp.Utils.CaptionHelper's captions of actions and display texts of values, written
// from this project's callers: an action's caption comes from the application model the application set up last,
// an enum value's text from its caption attributes (see EnumDescriptor).
using System;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Utils
{
    public static partial class CaptionHelper
    {
        /// <summary>The model whose action captions GetActionCaption reads; set when an application builds its model.</summary>
        public static IModelApplication ApplicationModel { get; internal set; }

        /// <summary>The caption of the action in the model, else its id.</summary>
        public static string GetActionCaption(string actionId)
        {
            var caption = ApplicationModel?.ActionDesign?.Actions?[actionId]?.Caption;
            return string.IsNullOrEmpty(caption) ? actionId : caption;
        }

        /// <summary>The text a value shows: an enum value's caption, else the value's text.</summary>
        public static string GetDisplayText(object value) =>
            value is Enum e ? new EnumDescriptor(e.GetType()).GetCaption(e) : Convert.ToString(value);
    }
}
