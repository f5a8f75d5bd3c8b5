/*
 * XAF date-time editor that uses the Elrivio repository item and handles its extra button. When
 * the button tagged with the current-date-time id is pressed on an editable editor, the value
 * becomes the current time with the fraction of a second dropped.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.DateAndTime;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Utils;
using global::VELTETOR.Enterprise.Xaf.Win.Editors.DateAndTime;
using System;

public class ElrivioDateTimeEdit : DevExpress.ExpressApp.Win.Editors.DateTimeEdit
{
    public override string EditorTypeName => nameof(ElrivioDateTimeEdit);

    public ElrivioDateTimeEdit()
        : base()
    {
        this.ButtonPressed += this.ElrivioDateTimeEdit_ButtonPressed;
    }

    protected override RepositoryItem CreateRepositoryItemCore()
    {
        return new ElrivioRepositoryItemDateTimeEdit();
    }

    private void ElrivioDateTimeEdit_ButtonPressed(object? sender, ButtonPressedEventArgs e)
    {
        // Read-only editors ignore the button.
        if (sender is ElrivioDateTimeEdit edit && !edit.ReadOnly)
        {
            // Buttons without a string tag, such as the standard drop-down button, are ignored.
            string? bt = e.Button?.Tag as string;
            if (bt is not null)
            {
                if (bt == ElrivioRepositoryItemDateTimeEdit.CURRENT_DATETIME_BUTTON_ID)
                {
                    var now = DateTimeProvider.Now;
                    // Drops the milliseconds and ticks, so 14:05:09.734 becomes 14:05:09.000. The
                    // Kind is set to Local whatever kind DateTimeProvider.Now returned.
                    var truncatedDateTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Local);
                    edit.EditValue = truncatedDateTime;
                }
            }
        }
    }
}
