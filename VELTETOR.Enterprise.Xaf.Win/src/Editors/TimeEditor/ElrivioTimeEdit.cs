/*
 * A TimeSpanEdit control that reports the TimeEditRepositoryItem type name and holds a separate
 * nullable TimeSpanValue.
 */
using System;
using DevExpress.ExpressApp.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.TimeEditor
{
    public class ElrivioTimeEdit : TimeSpanEdit
    {
        public TimeSpan? TimeSpanValue { get; set; }

        public override string EditorTypeName => "TimeEditRepositoryItem";
    }
}
