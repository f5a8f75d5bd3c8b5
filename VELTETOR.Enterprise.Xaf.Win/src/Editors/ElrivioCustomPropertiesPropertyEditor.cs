/*
 * Shows a JSON-backed custom-properties value (XpoJsonObject) as a vertical property grid of
 * unbound rows and writes grid edits back into that JSON. ReadValueCore rebuilds the rows on every
 * read. It uses the current object's schema when the object implements
 * ICustomPropertiesWithSchema, adds leftover JSON keys as read-only rows, converts each JSON value
 * to the row's .NET type and puts an error message on rows whose value does not match. Edits go
 * from CellValueChanged through TransformValue into the working Value and then through
 * OnControlValueChanged and WriteValue into the bound property. The editor also moves its
 * SchemaChanged subscription when the current object changes, and adds copy-header and copy-value
 * items to the row context menu.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.Xpo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Modules;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xaf.Win.Editors.PropertyGrid;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    /// <summary>
    /// The false argument registers this editor for XpoJsonObject members without making it the
    /// default, so a member uses it only when its model selects this alias.
    /// </summary>
    [PropertyEditor(typeof(XpoJsonObject), "ELRIVIO CustomPropertiesEditor", false)]
    public class ElrivioCustomPropertiesEditor : PropertyEditor, IComplexViewItem, IInplaceEditSupport
    {
        /// <summary>
        /// Set only by Setup, which throws if the object space is not an IElrivioObjectSpace.
        /// </summary>
        public IElrivioObjectSpace ObjectSpace { get; private set; }
        /// <summary>
        /// Stays null until Setup runs, which is why the clipboard alerts call ShowAlert through a
        /// null-conditional.
        /// </summary>
        public BaseWinApplication Application { get; private set; }
        /// <summary>
        /// Null until CreateControlCore runs. ReadValueCore uses it without a null check, so a
        /// value can only be read once the control exists.
        /// </summary>
        public ElrivioPropertyGridControl PropertyGridControl { get; private set; }
        /// <summary>
        /// Category caption for every row whose key is not defined in the schema, and for all rows
        /// when the object has no schema.
        /// </summary>
        public string NoSchemaText { get; set; } = CustomPropertiesLocalization.NO_SCHEMA;
        /// <summary>
        /// Working copy of the JSON that grid edits change in place. GetControlValueCore returns it
        /// and WriteValueCore assigns it to the property.
        /// </summary>
        private XpoJsonObject Value { get; set; }
        /// <summary>
        /// Maps schema property codes to their definitions for the current read. It is cleared and
        /// refilled in ReadValueCore, and the capacity of 50 only presizes it.
        /// </summary>
        private Dictionary<string, CustomProperty> SchemaProperties { get; } = new Dictionary<string, CustomProperty>(50);

        public ElrivioCustomPropertiesEditor(Type objectType, IModelMemberViewItem model)
            : base(objectType, model)
        {
        }

        /// <summary>
        /// Both arguments must have the Elrivio-specific types, otherwise the helper throws before
        /// any state is set.
        /// </summary>
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            ObjectSpace = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(objectSpace, nameof(objectSpace));
            Application = ElrivioArgumentException.ThrowIfNotType<BaseWinApplication>(application, nameof(application));
            // AllowEdit combines its keyed entries, so an inactive CustomProperties module makes
            // the editor read-only whatever the other entries say.
            AllowEdit["CustomProperties module is active"] = application.ToElrivioXafApplication().ElrivioModules.CustomProperties.IsActive;
        }

        protected override object CreateControlCore()
        {
            // The grid needs a selected object, so an empty PropertyGridDataSource is given. Every
            // visible row comes from the unbound rows added in ReadValueCore.
            this.PropertyGridControl = new ElrivioPropertyGridControl();
            this.PropertyGridControl.SelectedObject = new PropertyGridDataSource();
            this.PropertyGridControl.MinimumSize = new System.Drawing.Size(100, 200);
            // This handler is the only route from grid edits back into Value and the property.
            this.PropertyGridControl.CellValueChanged += new CellValueChangedEventHandler(PropertyGridControl_CellValueChanged);
            this.PropertyGridControl.OptionsFind.Visibility = DevExpress.XtraVerticalGrid.FindPanelVisibility.Always;
            this.PropertyGridControl.OptionsFind.FindMode = DevExpress.XtraVerticalGrid.FindMode.Always;
            this.PropertyGridControl.OptionsFind.FindNullPrompt = LocalizationResource.EnterTheSearchTerm;
            // With row headers turned off, copying the selected cells gives only the values.
            this.PropertyGridControl.OptionsBehavior.CopyToClipboardWithRowHeaders = false;
            this.PropertyGridControl.OptionsSelectionAndFocus.MultiSelect = true;
            this.PropertyGridControl.OptionsSelectionAndFocus.MultiSelectMode = MultiSelectMode.CellSelect;
            this.PropertyGridControl.PopupMenuShowing += new PopupMenuShowingEventHandler(ElrivioPropertyGridControl_PopupMenuShowing);
            this.PropertyGridControl.Disposed += new EventHandler(PropertyGridControl_Disposed);
            // Subscribes to schema changes of the object that is current when the control is
            // built. Later objects are handled in OnCurrentObjectChanging and
            // OnCurrentObjectChanged.
            this.RegisterSchemaChanged(true);
            // Applies the AllowEdit state that was set before the control existed, for example by
            // Setup.
            UpdateByAllowEdit();
            return PropertyGridControl;
        }

        /// <summary>
        /// Detaches the menu and dispose handlers from the grid being disposed.
        /// </summary>
        private void PropertyGridControl_Disposed(object? sender, EventArgs e)
        {
            var propertyGridControl = sender as ElrivioPropertyGridControl;
            if (propertyGridControl != null)
            {
                propertyGridControl.PopupMenuShowing -= new PopupMenuShowingEventHandler(ElrivioPropertyGridControl_PopupMenuShowing);
                propertyGridControl.Disposed -= new EventHandler(PropertyGridControl_Disposed);
            }
        }

        private void ElrivioPropertyGridControl_PopupMenuShowing(object? sender, PopupMenuShowingEventArgs e)
        {
            // Menu items are added only when the menu opens over a row, and only for editor rows
            // whose field name resolves to an unbound row of this grid.
            if (e.Menu != null && e.InRow)
            {
                var currentRow = e.Row as PGridEditorRow;
                if (currentRow != null && this.PropertyGridControl.TryGetUnboundRow(currentRow.Properties.FieldName, out var unboundRow))
                {
                    var item = new DXMenuItem(LocalizationResource.CopyHeader);
                    item.BeginGroup = true;
                    // A blank display name disables the header item. The Tag still holds the
                    // trimmed text, which CopyDataToClipBoard reads on click.
                    item.Enabled = !string.IsNullOrWhiteSpace(unboundRow.DisplayName);
                    item.Tag = unboundRow.DisplayName.TrimToEmptyString();
                    item.Click += HeaderItem_Click;
                    e.Menu.Items.Add(item);

                    item = new DXMenuItem(LocalizationResource.CopyValue);
                    // The value text is captured when the menu opens, so the click copies that
                    // snapshot even if the cell changes before the click.
                    item.Enabled = unboundRow.Value != null;
                    item.Tag = unboundRow.Value?.ToString().TrimToEmptyString();
                    item.Click += ValueItem_Click;
                    e.Menu.Items.Add(item);
                }
            }
        }

        private void HeaderItem_Click(object? sender, EventArgs e)
        {
            var item = sender as DXMenuItem;
            if (item != null)
            {
                CopyDataToClipBoard(item, LocalizationResource.HeaderCopiedToClipboard);
            }
        }

        private void ValueItem_Click(object? sender, EventArgs e)
        {
            var item = sender as DXMenuItem;
            if (item != null)
            {
                CopyDataToClipBoard(item, LocalizationResource.ValueCopiedToClipboard);
            }
        }

        /// <summary>
        /// Copies the text stored in the item's Tag. Whitespace or missing text shows an info alert
        /// and leaves the clipboard untouched, because Clipboard.SetText does not accept empty
        /// text. Otherwise it copies and shows a success alert; each outcome uses its own alert
        /// key.
        /// </summary>
        private void CopyDataToClipBoard(DXMenuItem item, string message)
        {
            var text = item.Tag?.ToString() ?? string.Empty;
            if (string.IsNullOrWhiteSpace(text))
            {
                var alertInfoError = ElrivioAlertInfo.CreateInfo(LocalizationResource.CannotCopyEmptyContentToTheClipboard);
                this.Application?.ShowAlert(alertInfoError, "PropertyGridValueCopy_Empty");
            }
            else
            {
                Clipboard.SetText(text);
                var alertInfoSuccess = ElrivioAlertInfo.CreateSuccess(message);
                this.Application?.ShowAlert(alertInfoSuccess, "PropertyGridValueCopy_Success");
            }
        }

        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            // The rows can be built only after the control exists, because ReadValueCore fills
            // PropertyGridControl directly.
            ReadValue();
        }

        protected override void OnCurrentObjectChanging()
        {
            // CurrentObject still refers to the outgoing object here, so this detaches the handler
            // from that object before it is replaced.
            RegisterSchemaChanged(false);
            base.OnCurrentObjectChanging();
        }

        protected override void OnCurrentObjectChanged()
        {
            base.OnCurrentObjectChanged();
            // Called after the base update, so CurrentObject is already the new object and the
            // handler attaches to it.
            RegisterSchemaChanged(true);
        }

        private void RegisterSchemaChanged(bool register)
        {
            // Objects that do not implement ICustomPropertiesWithSchema are ignored. Their JSON is
            // shown without a schema and never triggers a re-read.
            var provider = this.CurrentObject as ICustomPropertiesWithSchema;
            if (provider != null)
            {
                if (register)
                {
                    provider.SchemaChanged += new EventHandler(Provider_SchemaChanged);
                }
                else
                {
                    // A new delegate with the same target and method compares equal, so this
                    // removes the handler added earlier.
                    provider.SchemaChanged -= new EventHandler(Provider_SchemaChanged);
                }
            }
        }

        private void Provider_SchemaChanged(object? sender, EventArgs e)
        {
            // Rebuilds every row so that added, removed or retyped schema properties show at once.
            ReadValue();
        }

        protected override void WriteValueCore()
        {
            // Assigns only when editing is allowed and the property does not already hold Value.
            // Since grid edits change Value in place, later edits usually find the same instance
            // already assigned.
            if (AllowEdit && PropertyValue as XpoJsonObject != Value)
            {
                PropertyValue = Value;
            }
        }

        protected override void OnControlValueChanged()
        {
            base.OnControlValueChanged();
            if (AllowEdit)
            {
                // Every accepted cell edit is written to the bound property at once, without
                // waiting for the view to commit.
                WriteValue();
            }
        }

        protected override void OnAllowEditChanged()
        {
            base.OnAllowEditChanged();
            UpdateByAllowEdit();
        }

        private void UpdateByAllowEdit()
        {
            // The control may not exist yet when AllowEdit changes; CreateControlCore then calls
            // this again.
            if (PropertyGridControl != null)
            {
                PropertyGridControl.OptionsBehavior.Editable = AllowEdit;
            }
        }

        protected override void ReadValueCore()
        {
            // Clearing both rows and the schema map first keeps rows from a previous object or
            // schema from surviving a re-read.
            this.PropertyGridControl.ClearUnboundRows();
            this.SchemaProperties.Clear();

            // A null property value is shown as an empty object. This new object reaches the
            // property only after an edit is written back.
            Value = PropertyValue as XpoJsonObject ?? new XpoJsonObject();

            // nacital som custom properties, potreba vyplnit grid
            var jsonObject = Value.GetJsonObject();
            // When the object has a schema, schema properties come first in schema order, then any
            // leftover JSON keys.
            if (CurrentObject is ICustomPropertiesWithSchema schemaBased)
            {
                // Update the dictionary for faster lookup.
                if (schemaBased.Schema != null)
                {
                    foreach (var sp in schemaBased.Schema.CustomProperties)
                    {
                        // If two schema properties share a code, the later one replaces the
                        // earlier, so only one row appears for that code.
                        SchemaProperties[sp.Code] = sp;
                    }
                }

                //---For each existing property in the schema find the value and try add to the grid 
                foreach (var sp in SchemaProperties)
                {
                    // A missing key, and a nested object or array that is not a JsonValue, both
                    // give null here, which counts as an empty but valid value.
                    var jsonValue = jsonObject[sp.Key] as JsonValue;
                    // An unsupported data type throws here and stops the whole read, not just this
                    // row.
                    var systemType = GetSystemType(sp.Value.DataType);
                    var unboundRow = this.PropertyGridControl.AddUnboundRow(sp.Key, sp.Value.Name, systemType);
                    unboundRow.DisplayFormat = sp.Value.DisplayFormat;
                    unboundRow.EditMask = sp.Value.EditMask;

                    object value = null;
                    // If conversion fails the row stays empty and gets an error showing the
                    // expected type and the raw JSON. For example, a NumberInteger property stored
                    // as 5.5 cannot be read as an int, so the row shows the type error and the
                    // stored text.
                    if (!TryGetValueByDataType(jsonValue, sp.Value.DataType, ref value))
                    {
                        var jsonString = jsonValue?.ToString();
                        var invalidValueMessage = LocalizationResource.CurrentValue + " " + jsonString;
                        if (string.IsNullOrWhiteSpace(jsonString))
                        {
                            invalidValueMessage = LocalizationResource.CurrentValue + " " + LocalizationResource.EmptyText;
                        }
                        var dataKindText = XpoCache.FindTranslation<CustomPropertyDataType>(sp.Value.DataType);
                        unboundRow.ErrorMessage = LocalizationResource.ValueMustBeOfType + " " +
                                                    dataKindText + "! " +
                                                    invalidValueMessage;
                    }
                    else
                    {
                        // Null or missing JSON also ends up here, because TryGetValueByDataType
                        // treats it as success, so empty values are never flagged.
                        unboundRow.ErrorMessage = null;
                    }
                    // Value is still null when conversion failed or the JSON was null, since it is
                    // set only on a successful match.
                    unboundRow.Value = value;

                    unboundRow.PredefinedValues = sp.Value.ParseCalculatedPredefinedValues().ToList();
                    unboundRow.AllowOnlyPredefinedValues = sp.Value.AllowOnlyPredefinedItems;

                    // Validate property & predefined value
                    //---Datatype StringProperty
                    if (sp.Value.PropertyType < CustomPropertyType.Expression)
                    {
                        // Predefined items are checked only for property types ordered before
                        // Expression, and only for string values that passed the type check. For
                        // example, with items A and B, a stored C gets the mismatch error.
                        if (unboundRow.PredefinedValues?.Count > 0)
                        {
                            if (value is string stringValue && unboundRow.ErrorMessage == null)
                            {
                                if (!unboundRow.PredefinedValues.Contains(stringValue))
                                {
                                    var jsonString = jsonValue?.ToString();
                                    var invalidValueMessage = LocalizationResource.CurrentValue + " " + jsonString;
                                    if (string.IsNullOrWhiteSpace(jsonString))
                                    {
                                        invalidValueMessage = LocalizationResource.CurrentValue + " " + LocalizationResource.EmptyText;
                                    }
                                    unboundRow.ErrorMessage = LocalizationResource.ValueDoesNotMatchThePredefinedItems + " " + invalidValueMessage;
                                }
                            }
                        }
                    }

                    //---Datatype Expression
                    if (sp.Value.PropertyType == CustomPropertyType.Expression && !string.IsNullOrWhiteSpace(sp.Value.Expression))
                    {
                        // Expression properties show the result of evaluating the expression on
                        // the current object instead of the stored value. If evaluation throws,
                        // the exception is swallowed and the row keeps the value read from JSON.
                        var xpBase = this.CurrentObject as ElrivioBaseObject;
                        if (xpBase != null)
                        {
                            try
                            {
                                unboundRow.Value = xpBase.Evaluate(sp.Value.Expression);
                            }
                            catch
                            {
                                // value zostava prazdna
                            }
                        }
                    }

                    // Nacitam kategoriu/kategorie, kam ma spadat row
                    var groupCaption = CustomPropertiesLocalization.GetGroupCaption(sp.Value);
                    unboundRow.SetCategory(groupCaption);

                    // Expression rows are always read-only, since their shown value is computed
                    // and would not reflect a stored edit.
                    unboundRow.SetReadOnly(sp.Value.ReadOnly || sp.Value.PropertyType == CustomPropertyType.Expression);
                }
                //---Add rows by the data, where is not defind in the schema
                foreach (var kvp in jsonObject)
                {
                    // Keys already handled through the schema are skipped. Other keys keep their
                    // JSON order, and nested objects or arrays get no row.
                    if (SchemaProperties.ContainsKey(kvp.Key))
                    {
                        // Property from the schema added earlier
                        continue;
                    }
                    var notInSchemaJsonValue = kvp.Value as JsonValue;
                    if (notInSchemaJsonValue != null)
                    {
                        this.AddJsonValueOutsideSchema(kvp.Key, notInSchemaJsonValue);
                    }
                }
            }
            else
            {
                // Object without schema
                foreach (var kvp in jsonObject.OrderBy(x => x.Key))
                {
                    var jsonValue = kvp.Value as JsonValue;
                    if (jsonValue != null)
                    {
                        this.AddJsonValueOutsideSchema(kvp.Key, jsonValue);
                    }
                }
            }

            // Called once after all unbound rows are added, so the grid builds its rows from the
            // complete set.
            this.PropertyGridControl.RetrieveFields();
        }

        /// <summary>
        /// Picks the row type from the JSON value kind, since there is no schema to say it, and
        /// always makes the row read-only. Numbers become double rows, so a stored 42 shows as
        /// 42.0. Strings become string rows and true or false become bool rows. JSON null gets an
        /// empty string row. Any other kind gets a string row whose value is null, because value is
        /// never set on that path.
        /// </summary>
        private void AddJsonValueOutsideSchema(
            string jsonKey,
            JsonValue jsonValue)
        {
            UnboundRow? unboundRow = null;
            var kind = jsonValue.GetValueKind();
            object value = null;
            if (kind == JsonValueKind.Number)
            {
                unboundRow = this.PropertyGridControl.AddUnboundRow(jsonKey, jsonKey, typeof(double));
                if (TryGetValueByDataType(jsonValue, CustomPropertyDataType.NumberDouble, ref value))
                {
                    unboundRow.Value = value;
                }
            }
            else if (kind == JsonValueKind.String)
            {
                unboundRow = this.PropertyGridControl.AddUnboundRow(jsonKey, jsonKey, typeof(string));
                if (TryGetValueByDataType(jsonValue, CustomPropertyDataType.String, ref value))
                {
                    unboundRow.Value = value;
                }
            }
            else if (kind == JsonValueKind.True)
            {
                unboundRow = this.PropertyGridControl.AddUnboundRow(jsonKey, jsonKey, typeof(bool));
                unboundRow.Value = true;
            }
            else if (kind == JsonValueKind.False)
            {
                unboundRow = this.PropertyGridControl.AddUnboundRow(jsonKey, jsonKey, typeof(bool));
                unboundRow.Value = false;
            }
            else if(kind == JsonValueKind.Null)
            {
                unboundRow = this.PropertyGridControl.AddUnboundRow(jsonKey, jsonKey, typeof(string));
                unboundRow.Value = null;
            }
            else
            {
                unboundRow = this.PropertyGridControl.AddUnboundRow(jsonKey, jsonKey, typeof(string));
                unboundRow.Value = value?.ToString();
            }
            unboundRow.SetCategory(NoSchemaText);
            unboundRow.SetReadOnly(true);
        }

        /// <summary>
        /// Maps the five supported data types to the CLR type used for the unbound row. Any other
        /// value throws.
        /// </summary>
        private Type GetSystemType(CustomPropertyDataType dataType)
        {
            switch (dataType)
            {
                case CustomPropertyDataType.String:
                    return typeof(string);
                case CustomPropertyDataType.Boolean:
                    return typeof(bool);
                case CustomPropertyDataType.NumberInteger:
                    return typeof(int);
                case CustomPropertyDataType.NumberDouble:
                    return typeof(double);
                case CustomPropertyDataType.DateTime:
                    return typeof(DateTime);
                default:
                    throw ElrivioNotSupportedException.Create(dataType);
            }
        }

        /// <summary>
        /// A null node or JSON null returns true and leaves value untouched, so the caller's null
        /// stays. A kind that does not convert returns false, and an unsupported data type throws.
        /// </summary>
        private bool TryGetValueByDataType(
            JsonValue? jsonValue,
            CustomPropertyDataType datatType,
            ref object? value)
        {
            if (jsonValue == null)
            {
                return true;
            }

            var jsonValueType = jsonValue.GetValueKind();
            if (jsonValueType == JsonValueKind.Null)
            {
                return true;
            }

            switch (datatType)
            {
                case CustomPropertyDataType.String:
                    if (jsonValue.TryGetValue(out string? text))
                    {
                        value = text;
                        return true;
                    }
                    break;
                case CustomPropertyDataType.Boolean:
                    if (TryGetBoolean(jsonValue, jsonValueType, out bool boolValue))
                    {
                        value = boolValue;
                        return true;
                    }
                    break;
                case CustomPropertyDataType.NumberInteger:
                    // Succeeds only for numbers that fit an int with no fraction, so 5.5 fails and
                    // produces the type error in ReadValueCore.
                    if (jsonValue.TryGetValue(out int intValue))
                    {
                        value = intValue;
                        return true;
                    }
                    break;
                case CustomPropertyDataType.NumberDouble:
                    if (TryGetDouble(jsonValue, out double doubleValue))
                    {
                        value = doubleValue;
                        return true;
                    }
                    break;
                case CustomPropertyDataType.DateTime:
                    if (TryGetDateTime(jsonValue, out DateTime dateTimeValue))
                    {
                        value = dateTimeValue;
                        return true;
                    }
                    break;
                default:
                    throw ElrivioNotSupportedException.Create(datatType);
            }
            return false;
        }

        /// <summary>
        /// JSON true and false are decided from the value kind. TryGetValue is only a fallback for
        /// values that do not report a boolean kind.
        /// </summary>
        private bool TryGetBoolean(JsonValue jsonValue, JsonValueKind valueKind, out bool value)
        {
            if (valueKind == JsonValueKind.True)
            {
                value = true;
                return true;
            }
            else if(valueKind == JsonValueKind.False)
            {
                value = false;
                return true;
            }
            if (jsonValue.TryGetValue(out bool boolValue))
            {
                value = boolValue;
                return true;
            }
            value = false;
            return false;
        }

        /// <summary>
        /// First tries a direct DateTime read. Then it tries a string parsed by DateTime.TryParse
        /// with the current culture, so the same text may parse differently on machines with
        /// different regional settings.
        /// </summary>
        private bool TryGetDateTime(JsonValue jsonValue, out DateTime value)
        {
            if (jsonValue.TryGetValue(out DateTime dateValue))
            {
                value = dateValue;
                return true;
            }

            if (jsonValue.TryGetValue(out string? stringValue) && DateTime.TryParse(stringValue, out DateTime parsedDate))
            {
                value = parsedDate;
                return true;
            }

            value = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Tries double first, then int, then decimal, and converts the first match to decimal. It
        /// returns 0 and false when none matches.
        /// </summary>
        private bool TryGetDecimal(JsonValue jsonValue, out decimal value)
        {
            if (jsonValue.TryGetValue(out double doubleValue))
            {
                value = Convert.ToDecimal(doubleValue);
                return true;
            }
            if (jsonValue.TryGetValue(out int integerValue))
            {
                value = Convert.ToDecimal(integerValue);
                return true;
            }
            if (jsonValue.TryGetValue(out decimal decimalValue))
            {
                value = decimalValue;
                return true;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Tries double first, then int and decimal, so a stored 7 becomes 7.0 and a decimal value
        /// is narrowed to double precision.
        /// </summary>
        private bool TryGetDouble(JsonValue jsonValue, out double value)
        {
            if (jsonValue.TryGetValue(out double doubleValue))
            {
                value = doubleValue;
                return true;
            }
            if (jsonValue.TryGetValue(out int integerValue))
            {
                value = Convert.ToDouble(integerValue);
                return true;
            }
            if (jsonValue.TryGetValue(out decimal decimalValue))
            {
                value = Convert.ToDouble(decimalValue);
                return true;
            }

            value = 0;
            return false;
        }

        private void PropertyGridControl_CellValueChanged(object? sender, CellValueChangedEventArgs e)
        {
            // Cell changes raised while the base editor reads a value are ignored, so rebuilding
            // the rows in ReadValueCore does not write back into the JSON.
            if (!this.IsValueReading)
            {
                var propertyName = e.Row?.Properties?.FieldName;
                if (propertyName != null)
                {
                    // The value is converted to the row's registered type before it is stored
                    // under the row's field name, the JSON key. A combination TransformValue does
                    // not handle is stored as null.
                    var value = this.TransformValue(e.Row.Properties.RowType, e.Value);
                    this.Value.SetValue(propertyName, value);
                    this.OnControlValueChanged();
                }
            }
        }

        /// <summary>
        /// Converts value to type, as is registered in the grid unbound row (for example in a NumberDouble unbound proprty can not be Decimal value).
        /// </summary>
        private object? TransformValue(Type rowType, object? originalValue)
        {
            // Any value whose runtime type is not listed for the row type falls through to null at
            // the end. For example, a string reaching a Double row would clear the value.
            if (rowType == typeof(Boolean))
            {
                if (originalValue is bool)
                {
                    return originalValue;
                }
            }
            else if (rowType == typeof(Double))
            {
                if (originalValue is double)
                {
                    return originalValue;
                }
                if (originalValue is decimal decValue)
                {
                    return Convert.ToDouble(decValue);
                }
                if (originalValue is int intValue)
                {
                    return Convert.ToDouble(intValue);
                }
            }
            else if (rowType == typeof(Int32))
            {
                if (originalValue is int)
                {
                    return originalValue;
                }
                if (originalValue is decimal decValue)
                {
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 3.6
                    // becomes 4, 2.5 becomes 2, and values outside the int range throw
                    // OverflowException.
                    return Convert.ToInt32(decValue);
                }
                if (originalValue is double doubleValue)
                {
                    return Convert.ToInt32(doubleValue);
                }
            }
            else if (rowType == typeof(Decimal))
            {
                if (originalValue is decimal)
                {
                    return originalValue;
                }
                if (originalValue is double doubleValue)
                {
                    return Convert.ToDecimal(doubleValue);
                }
                if (originalValue is int intValue)
                {
                    return Convert.ToDecimal(intValue);
                }
            }
            else if (rowType == typeof(DateTime))
            {
                if (originalValue is DateTime)
                {
                    return originalValue;
                }
                if (originalValue is string dateString)
                {
                    // Text is parsed with the current culture. Text that cannot be parsed falls
                    // through and is stored as null.
                    if (DateTime.TryParse(dateString, out DateTime value))
                    {
                        return value;
                    }
                }
            }
            else if (rowType == typeof(String))
            {
                if (originalValue is string)
                {
                    return originalValue;
                }
            }
            return null;
        }

        protected override object GetControlValueCore()
        {
            // Returns the working JSON object itself, not a single grid cell value.
            return Value;
        }

        public RepositoryItem CreateRepositoryItem()
        {
            // In inplace (list) editing the JSON is shown in a plain string editor rather than the
            // property grid.
            return new RepositoryItemStringEdit();
        }
    }

    /// <summary>
    /// Property grid in XAF requires an instance.
    /// </summary>
    public class PropertyGridDataSource
    {
        /// <summary>
        /// Has no members, so the grid finds no bound properties and shows only the unbound rows
        /// added by the editor.
        /// </summary>
        public PropertyGridDataSource()
        {
        }
    }
}
