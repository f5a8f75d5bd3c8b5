/*
 * Extends the platform string editor with settings taken from member attributes and the model.
 * These settings cover the maximum length, an optional borderless look, selecting all text on
 * entry, and two restricted input modes. In the letters-only and letters-and-numbers modes, the
 * edit mask is dropped and handlers take over. They filter single keystrokes and sanitise every
 * new value as it changes, removing diacritics. They also put the caret back after the value has
 * been rewritten, and they detach themselves when the control is disposed.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Utils;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
  [PropertyEditor(typeof(string), true)]
  public class StringPropertyEditor : DevExpress.ExpressApp.Win.Editors.StringPropertyEditor
  {
    private StringPropertyEditorOptionsAttribute OptionsAttribute
    {
      get;
    }
    private SizeAttribute SizeAttribute
    {
      get;
    }

    private IModelStringMember StringModel
    {
      get;
    }

    private StringPropertyEditorMode Mode
    {
      get;
    }

    private bool StripDiacritics
    {
      get;
    }

    public StringPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
    {
      // A missing options attribute yields a default instance, so later reads never meet null.
      OptionsAttribute = MemberInfo.FindAttribute<StringPropertyEditorOptionsAttribute>() ?? new StringPropertyEditorOptionsAttribute();
      SizeAttribute = MemberInfo.FindAttribute<SizeAttribute>();
      StringModel = Model?.ModelMember as IModelStringMember;

      // Without a string model, the mode falls back to the enum's default value.
      Mode = StringModel?.StringEditorMode ?? default;

      // Only these two modes switch on filtering, and the mask is removed because the handlers do
      // the restricting instead.
      if (Mode == StringPropertyEditorMode.LettersOnly || Mode == StringPropertyEditorMode.LettersAndNumsOnly)
      {
        EditMask = null;
        EditMaskType = default;
        StripDiacritics = true;
      }
    }

    protected override void SetupRepositoryItem(RepositoryItem item)
    {
      base.SetupRepositoryItem(item);
      if (item is RepositoryItemTextEdit textBox)
      {
        if (SizeAttribute is not null)
        {
          // An unlimited size maps to 0, which a text edit treats as no length limit.
          textBox.MaxLength = SizeAttribute.Size != SizeAttribute.Unlimited ? SizeAttribute.Size : 0;
        }
        else if (MemberInfo.IsPersistent)
        {
          // Persistent members without a SizeAttribute get 100, XPO's default string column size.
          textBox.MaxLength = 100;
        }
      }
    }
    protected override void OnControlCreated()
    {
      base.OnControlCreated();
      if (Control is MemoEdit memo)
      {
        // Tab is typed into the memo instead of moving focus.
        memo.Properties.AcceptsTab = true;
      }

      if (!OptionsAttribute.DrawBorders)
      {
        Control.BorderStyle = BorderStyles.NoBorder;
      }

      if (StripDiacritics)
      {
        Control.KeyPress += Control_KeyPress;
        Control.EditValueChanged += Control_EditValueChanged;
        Control.EditValueChanging += Control_EditValueChanging;
        Control.Disposed += Control_Disposed;
      }

      Control.RegisterSelectTextOnEnter();
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      var item = base.CreateRepositoryItem();
      if (item is RepositoryItemTextEdit textBox)
        textBox.RegisterSelectTextOnEnter();
      return item;
    }

    private void Control_KeyPress(object sender, KeyPressEventArgs e)
    {
      bool filled = false;
      // This relies on enum order, so any mode at or above LettersOnly turns a typed letter into
      // the first character of its stripped form, for example 'č' becomes 'c'.
      if (Mode >= StringPropertyEditorMode.LettersOnly && char.IsLetter(e.KeyChar))
      {
        var temp = StringUtils.StripDiacritics(e.KeyChar.ToString());
        e.KeyChar = temp[0];
        filled = true;
      }

      // In letters-and-numbers mode, a non-control, non-digit key that was not handled as a letter
      // is rejected unless it is '-' or '_'.
      if (Mode == StringPropertyEditorMode.LettersAndNumsOnly && !filled)
      {
        if (!char.IsControl(e.KeyChar) && !char.IsNumber(e.KeyChar))
        {
          e.Handled = e.KeyChar != '-' && e.KeyChar != '_';
        }
      }

      if (Mode == StringPropertyEditorMode.LettersOnly && !filled && !char.IsControl(e.KeyChar))
      {
        // In the letters-only mode only letters and control keys pass.
        e.Handled = true;
      }
    }

    private void Control_Disposed(object sender, EventArgs e)
    {
      var control = (TextEdit)sender;
      control.EditValueChanging -= Control_EditValueChanging;
      control.EditValueChanged -= Control_EditValueChanged;
      control.Disposed -= Control_Disposed;
      control.KeyPress -= Control_KeyPress;
    }

    /// <summary>
    /// Saved when EditValueChanging rewrites the text and used once in EditValueChanged to restore
    /// the caret.
    /// </summary>
    int? LastSelection
    {
      get;
      set;
    }

    private void Control_EditValueChanged(object sender, EventArgs e)
    {
      // The caret is restored only if the new text is longer than the saved position; for example,
      // position 2 in the text "abc" is kept.
      if (LastSelection.HasValue && Control.EditValue is string str && str.Length > LastSelection.Value)
      {
        Control.SelectionStart = LastSelection.Value;
      }
      LastSelection = null;
    }
    private void Control_EditValueChanging(object sender, ChangingEventArgs e)
    {
      // Values that are not strings pass through unchanged.
      if (e.NewValue is string value)
      {
        var oldValue = e.OldValue as string;
        string newValue = value;
        if (Mode == StringPropertyEditorMode.LettersOnly)
        {
          // Letters are kept, then diacritics are removed; for example, "Ná-1" becomes "Na".
          newValue = StringUtils.StripDiacritics(new string(value.Where(char.IsLetter).ToArray()));
        }
        else if (Mode == StringPropertyEditorMode.LettersAndNumsOnly)
        {
          StringBuilder sb = new StringBuilder(value.Length);
          foreach (var c in value.Where(x => char.IsNumber(x) || char.IsLetter(x) || (x == '-') || x == '_'))
          {
            sb.Append(c);
          }
          newValue = StringUtils.StripDiacritics(sb.ToString());
        }

        // If sanitising gives back the old text, the change is cancelled so the rejected input
        // leaves no trace; otherwise the cleaned text replaces the typed value.
        if (oldValue != newValue)
        {
          LastSelection = Control.SelectionStart;
          e.NewValue = newValue;
        }
        else
        {
          LastSelection = null;
          e.Cancel = true;
        }
      }
    }
  }
}
