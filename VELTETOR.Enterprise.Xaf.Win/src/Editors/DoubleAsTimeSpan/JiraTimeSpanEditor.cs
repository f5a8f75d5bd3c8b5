/*
 * An XAF property editor that shows a double property as duration text and parses typed durations
 * back to a double. DoubleAsJiraTimeSpanPropertyEditor reads TimeSpanEditorOptionsAttribute, or a
 * default instance, and from it builds a regex edit mask and one TimeSpanConverter. It hands both
 * to each DoubleAsJiraTimeSpanEdit it gets: the one it creates for the detail view, and any the
 * repository item reports through EditorCreated. Typed text goes through
 * NormalizeTimeSpanEditorValue before conversion. In the detail view ExtractParsedValue does the
 * conversion; elsewhere the ParseEditValue handler does. Reading the property calls
 * ChangeActualValue, which refreshes the cached TimeSpan and the display text without raising
 * EditValueChanged.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xaf.Win.Editors.TimeEditor;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

#endregion

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DoubleAsTimeSpan;

public class DoubleAsJiraTimeSpanEdit : StringEdit, IGridInplaceEdit
{
    #region Constructors

    public DoubleAsJiraTimeSpanEdit()
    {
        // Formats every non-null edit value through the converter; a null value is left unhandled
        // for the base formatting.
        FormatEditValue += DoubleAsJiraTimeSpanEdit_FormatEditValue;
    }

    #endregion Constructors

    #region Events

    private void DoubleAsJiraTimeSpanEdit_FormatEditValue(object sender, ConvertEditValueEventArgs e)
    {
        if (e.Value != null)
        {
            e.Value = ValueConverter.ConvertToDisplayText(e.Value, false, false);
            e.Handled = true;
        }
    }

    #endregion Events

    #region Properties

    /// <summary>
    /// Cached parsed duration; DoubleControlValue is computed from it, so it must be kept in step
    /// with the text.
    /// </summary>
    internal TimeSpan? ActualValue { get; set; }
    /// <summary>
    /// Set to true only by the property editor's CreateControlCore; it selects the parsing path in
    /// ExtractParsedValue.
    /// </summary>
    internal bool IsInDetailView { get; set; }
    /// <summary>
    /// Must be assigned before the editor formats or parses any value, because every conversion in
    /// this class goes through it; the property editor sets it in CreateControlCore and
    /// Item_EditorCreated.
    /// </summary>
    public TimeSpanConverter ValueConverter { get; internal set; }
    public override string EditorTypeName => DoubleAsJiraTimeSpanEditRepositoryItem.EditorName;

    /// <summary>
    /// This is the control binding property, so the bound double is read from and written to the
    /// editor through here; null means no duration is held.
    /// </summary>
    public double? DoubleControlValue
    {
        get
        {
            if (ActualValue.HasValue)
            {
                return ValueConverter.ConvertTimeSpanToDouble(ActualValue.Value);
            }

            return null;
        }
        // Writing goes through ChangeActualValue, so a bound value also updates the shown text.
        set => ChangeActualValue(value);
    }

    public TimeSpanEditorOptionsAttribute TimeSpanSettings { get; internal set; }

    public object GridEditingObject { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Converts the double to a TimeSpan, caches it, and writes its display text as EditValue.
    /// EditValue is rewritten even when the cached value did not change.
    /// </summary>
    public void ChangeActualValue(double? value)
    {
        var tempTimeSpan = ValueConverter.ConvertToTimeSpan(value);
        if (tempTimeSpan != ActualValue)
        {
            ActualValue = tempTimeSpan;
        }

        // The lock keeps this programmatic text change from raising EditValueChanged, so reading
        // the property is not treated as a user edit.
        this.LockEditValueChanged();
        EditValue = ValueConverter.ConvertToDisplayText(ActualValue);
        this.UnLockEditValueChanged();
    }

    /// <summary>
    /// This method allows us to convert the display text back to the value of the object property.
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    protected override object ExtractParsedValue(ConvertEditValueEventArgs e)
    {
        // Detail view only: the text is normalized and converted to a TimeSpan, cached in
        // ActualValue, and then returned as a double. Other hosts use the base parsing together
        // with the repository item's ParseEditValue handler.
        if (IsInDetailView)
        {
            if (e.Value is string strValue)
            {
                strValue = NormalizeTimeSpanEditorValue(strValue);
                ActualValue = ValueConverter.ConvertToTimeSpan(strValue, true, false);
            }
            else
            {
                ActualValue = ValueConverter.ConvertToTimeSpan(e.Value, true, false);
            }

            if (ActualValue.HasValue)
            {
                e.Value = ValueConverter.ConvertTimeSpanToDouble(ActualValue.Value);
            }
            else
            {
                // Empty or unparsable input becomes 0 for a non-nullable property and null for a
                // nullable one.
                if (!ValueConverter.IsNullable)
                {
                    e.Value = 0;
                }
                else
                {
                    e.Value = null;
                }
            }

            return e.Value;
        }

        return base.ExtractParsedValue(e);
    }

    /// <summary>
    /// Always normalizes value as much as possible. Never throws exceptions.
    /// </summary>
    /// <param name="value"></param>
    public static string NormalizeTimeSpanEditorValue(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        var buffer = new StringBuilder();
        var lastCharIsDigit = false;
        var lastCharIsMinus = false;
        for (var i = 0; i < value.Length; i++)
        {
            var ch = value[i];

            // Repeated minus signs are dropped, while the flag stays set until a digit or a unit
            // letter is seen.
            if (ch == '-')
            {
                if (!lastCharIsMinus)
                {
                    buffer.Append('-');
                    lastCharIsMinus = true;
                }

                continue;
            }

            if (char.IsNumber(ch))
            {
                lastCharIsDigit = true;
                lastCharIsMinus = false;
            }
            else
            {
                switch (ch)
                {
                    case 'd':
                    case 'h':
                    case 's':
                        if (!lastCharIsDigit)
                        {
                            buffer.Append('0');
                        }

                        lastCharIsDigit = false;
                        lastCharIsMinus = false;
                        break;

                    // "ms" is copied as one unit: both letters are appended and i skips the 's',
                    // so "2ms" stays "2ms" rather than being read as minutes followed by a bare
                    // 's'.
                    case 'm':
                        if (!lastCharIsDigit)
                        {
                            buffer.Append('0');
                        }

                        if (i < value.Length - 1 && value[i + 1] == 's')
                        {
                            buffer.Append(ch);
                            ch = 's';
                            i++;
                        }

                        lastCharIsDigit = false;
                        lastCharIsMinus = false;
                        break;

                    default:
                        // Whitespace leaves the digit flag alone, so "1 h" keeps the 1 as the
                        // value for h and gets no inserted 0; any other character clears the flag.
                        if (!char.IsWhiteSpace(ch))
                        {
                            lastCharIsDigit = false;
                        }

                        break;
                }
            }

            buffer.Append(ch);
        }

        // A trailing minus gets a digit so the result is never a lone sign.
        if (lastCharIsMinus)
        {
            buffer.Append('0');
        }

        return buffer.ToString();
    }

    #endregion Methods
}

[UserRepositoryItem(nameof(Register))]
public class DoubleAsJiraTimeSpanEditRepositoryItem : RepositoryItemStringEdit
{
    #region Fields

    public const string EditorName = "DoubleAsJiraTimeSpanEditRepositoryItem";

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Registration runs before the type is first used, so CreateEditor can resolve the editor
    /// class through the registry.
    /// </summary>
    static DoubleAsJiraTimeSpanEditRepositoryItem() => Register();

    [SuppressMessage("Blocker Code Smell", "S3966:Objects should not be disposed more than once", Justification = "The ContextImageOptions is a internal DX class.")]
    public DoubleAsJiraTimeSpanEditRepositoryItem()
    {
        // Loads the named image from the XAF image loader and sets it as the small context image
        // shown in the editor.
        var imageName = "Editor_TimeSpan";
        ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(imageName);
        ContextImageOptions.AssignSmallImage(imageInfo);
    }

    #endregion Constructors

    #region Events

    public event EditorCreatedEventHandler EditorCreated;

    #endregion Events

    #region Properties

    public override string EditorTypeName { get { return EditorName; } }

    public static bool IsRegistered { get; private set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Adds the editor, repository item, view info and painter under EditorName only if that name
    /// is not yet present; IsRegistered is set to true either way.
    /// </summary>
    public static void Register()
    {
        if (!EditorRegistrationInfo.Default.Editors.Contains(EditorName))
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(DoubleAsJiraTimeSpanEdit),
                typeof(DoubleAsJiraTimeSpanEditRepositoryItem),
                typeof(ElrivioTimeEditViewInfo), new TextEditPainter(), true,
                EditImageIndexes.TextEdit,
                typeof(DevExpress.Accessibility.TextEditAccessible)));
        }

        IsRegistered = true;
    }

    /// <summary>
    /// The base creates the editor through the registration, the result is passed through
    /// ThrowIfNotType as DoubleAsJiraTimeSpanEdit, and EditorCreated lets the owner attach its
    /// converter and settings before the editor is used.
    /// </summary>
    public override BaseEdit CreateEditor()
    {
        DoubleAsJiraTimeSpanEdit edit = ElrivioInvalidOperationException.ThrowIfNotType<DoubleAsJiraTimeSpanEdit>(base.CreateEditor(), "editor");
        EditorCreated?.Invoke(this, edit);
        return edit;
    }

    #endregion Methods

    public delegate void EditorCreatedEventHandler(object sender, DoubleAsJiraTimeSpanEdit editor);
}

[PropertyEditor(typeof(double), "ELRIVIO DoubleAsJiraTimeSpanPropertyEditor", false)]
public class DoubleAsJiraTimeSpanPropertyEditor : DXPropertyEditor
{
    #region Constructors

    public DoubleAsJiraTimeSpanPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
    {
        // Makes sure the editor name is registered before any repository item or control is
        // created from this property editor.
        if (!DoubleAsJiraTimeSpanEditRepositoryItem.IsRegistered)
        {
            DoubleAsJiraTimeSpanEditRepositoryItem.Register();
        }

        // Without the attribute on the member, a default options instance supplies the units,
        // limits and input format.
        TimeSpanSettings = MemberInfo.FindAttribute<TimeSpanEditorOptionsAttribute>();
        if (TimeSpanSettings == null)
        {
            TimeSpanSettings = new TimeSpanEditorOptionsAttribute();
        }

        EditMaskType = EditMaskType.RegEx;
        var separator = TimeSpanSettings.InputFormat;
        string negativeSymbol = null;
        // The minus pattern is added only when MinValue is below zero; otherwise negativeSymbol
        // stays null, interpolates as empty, and the mask rejects a minus sign.
        if (TimeSpanSettings.MinValue < TimeSpan.Zero)
        {
            negativeSymbol = @"[-]?";
        }

        // "([ ]*[-]?\d*(d|h|m|s)?){0,1}([ ]\d*(d|h|m|s)?)*"
        EditMask = $@"([ ]*{negativeSymbol}\d*({separator})?){{0,1}}([ ]\d*({separator})?)*";
        // Keeps partially typed durations from being written to the object on each change.
        ImmediatePostData = false;
        // Nullability of the member type sets the converter's IsNullable, which decides between
        // null and 0 for empty input.
        var isPropertyTypeNullable = TypeUtils.IsNullable(MemberInfo.MemberType);
        ValueConverter = new TimeSpanConverter(isPropertyTypeNullable,
            TimeSpanSettings.NumberOfHoursInOneDay,
            TimeSpanSettings.EmptyNotNullvalue,
            TimeSpanSettings.TimeSpanUnit)
        {
            MaxValue = TimeSpanSettings.MaxValue,
            MinValue = TimeSpanSettings.MinValue
        };
        // nameof yields "DoubleControlValue", so XAF binds the property to the edit's double
        // property rather than to its text.
        ControlBindingProperty = nameof(DoubleTimeSpanEdit.DoubleControlValue);
    }

    #endregion Constructors

    #region Properties

    private DoubleAsJiraTimeSpanEdit DoubleTimeSpanEdit { get; set; }

    public TimeSpanEditorOptionsAttribute TimeSpanSettings { get; }

    public TimeSpanConverter ValueConverter { get; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Applies the regex mask built in the constructor to any string-edit repository item this
    /// editor sets up.
    /// </summary>
    protected override void SetupRepositoryItem(RepositoryItem item)
    {
        base.SetupRepositoryItem(item);
        if (item is RepositoryItemStringEdit stringEdit)
        {
            stringEdit.Init(EditMask, EditMaskType);
        }
    }

    /// <summary>
    /// The detail-view control gets the shared settings and converter directly and is flagged so
    /// ExtractParsedValue does the parsing.
    /// </summary>
    protected override object CreateControlCore()
    {
        DoubleTimeSpanEdit = new DoubleAsJiraTimeSpanEdit
        {
            TimeSpanSettings = TimeSpanSettings,
            ValueConverter = ValueConverter,
            IsInDetailView = true
        };
        return DoubleTimeSpanEdit;
    }

    /// <summary>
    /// A value that is not a double, such as null, clears the cached duration. The edit is updated
    /// before the base read runs.
    /// </summary>
    protected override void ReadValueCore()
    {
        if (MemberInfo.GetValue(CurrentObject) is double propertyValue)
        {
            DoubleTimeSpanEdit.ChangeActualValue(propertyValue);
        }
        else
        {
            DoubleTimeSpanEdit.ChangeActualValue(null);
        }

        base.ReadValueCore();
    }

    protected override void OnControlCreated()
    {
        base.OnControlCreated();
        DoubleTimeSpanEdit?.RegisterSelectTextOnEnter();
    }

    /// <summary>
    /// The item holds references to this editor through four handlers; the local disposed handler
    /// removes all of them when the item is disposed.
    /// </summary>
    protected override RepositoryItem CreateRepositoryItem()
    {
        void disposedHandler(object innerSender, EventArgs innerArgs)
        {
            (innerSender as DoubleAsJiraTimeSpanEditRepositoryItem).Disposed -= disposedHandler;
            (innerSender as DoubleAsJiraTimeSpanEditRepositoryItem).ParseEditValue -= Item_ParseEditValue;
            (innerSender as DoubleAsJiraTimeSpanEditRepositoryItem).CustomDisplayText -= Item_CustomDisplayText;
            (innerSender as DoubleAsJiraTimeSpanEditRepositoryItem).EditorCreated -= Item_EditorCreated;
        }

        var item = new DoubleAsJiraTimeSpanEditRepositoryItem();
        item.EditorCreated += Item_EditorCreated;
        item.Disposed += disposedHandler;
        item.CustomDisplayText += Item_CustomDisplayText;
        item.ParseEditValue += Item_ParseEditValue;
        item.RegisterSelectTextOnEnter();
        return item;
    }

    /// <summary>
    /// sender is tried as the edit itself and, failing that, falls back to the current
    /// DoubleTimeSpanEdit; with neither available the event is left unhandled.
    /// </summary>
    private void Item_ParseEditValue(object sender, ConvertEditValueEventArgs e)
    {
        var edit = sender as DoubleAsJiraTimeSpanEdit ?? DoubleTimeSpanEdit;
        if (edit == null)
        {
            return;
        }

        // Text being parsed: it is normalized and converted to a double. The last converter flag
        // is true only when the edit has no GridEditingObject.
        if (edit.EditValue is string)
        {
            if (e.Value is string stringEditValue)
            {
                stringEditValue = DoubleAsJiraTimeSpanEdit.NormalizeTimeSpanEditorValue(stringEditValue);
                var invalidInputExceptionForMinus = edit.GridEditingObject == null;
                e.Value = ValueConverter.ConvertFromStringToDouble(stringEditValue, true, invalidInputExceptionForMinus);
                e.Handled = true;
            }
        }
        else if (!(edit.EditValue is double))
        {
            if (e.Value is double value)
            {
                e.Value = ValueConverter.ConvertFromDoubleToString(value);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Runs for every value, including null, so the text always comes from the converter.
    /// </summary>
    private void Item_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
    {
        e.DisplayText = ValueConverter.ConvertToDisplayText(e.Value);
    }

    private void Item_EditorCreated(object sender, DoubleAsJiraTimeSpanEdit editor)
    {
        void Editor_Disposed(object disposedSender, EventArgs e)
        {
            (disposedSender as DoubleAsJiraTimeSpanEdit).Disposed -= Editor_Disposed;
            // Cleared when the current editor is disposed so later events do not reach a dead
            // control; the parse handler checks that it is set.
            if (ReferenceEquals(DoubleTimeSpanEdit, disposedSender))
            {
                DoubleTimeSpanEdit = null;
            }
        }
        // Each newly created editor replaces the current DoubleTimeSpanEdit, so
        // Item_ParseEditValue falls back to the latest one.
        DoubleTimeSpanEdit = editor;
        editor.TimeSpanSettings = TimeSpanSettings;
        editor.ValueConverter = ValueConverter;
        editor.Disposed += Editor_Disposed;
    }
    #endregion Methods
}
