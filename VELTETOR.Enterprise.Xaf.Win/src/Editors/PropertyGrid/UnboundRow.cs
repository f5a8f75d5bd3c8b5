/*
 * Provides a PropertyDescriptor that stores its own value instead of reading a component. It is
 * used for property grid rows that are not bound to an object and can carry display, mask and
 * predefined-value settings. GetValue and SetValue ignore the component argument.
 */
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.PropertyGrid {
public class UnboundRow : PropertyDescriptor {
    private readonly Type _valueType;
    private bool _isReadOnly = false;

    public object Value { get; set; }

    public string ErrorMessage { get; set; }

    public string DisplayFormat { get; set; }

    public string EditMask { get; set; }

    public bool AllowOnlyPredefinedValues { get; set; }

    public List<string> PredefinedValues { get; set; }

    readonly string _caption = string.Empty;
    private string _category = "General";

    public UnboundRow(string name, string caption, Type valueType) 
        : base(name, null) {
        _valueType = valueType;
        _caption = caption;
    }

    /// <summary>
    /// ComponentType and PropertyType both report the value type passed to the constructor.
    /// </summary>
    public override Type ComponentType { get { return _valueType; } }

    public override bool IsReadOnly { get { return _isReadOnly; } }

    public override Type PropertyType { get { return _valueType; } }

    public override string Category { get { return _category; } }

    public override string DisplayName { get { return _caption; } }

    /// <summary>
    /// A reset is never offered and ResetValue does nothing, so the value changes only through
    /// SetValue or the Value property.
    /// </summary>
    public override bool CanResetValue(object component) => false;

    public override void ResetValue(object component) { }

    public override object GetValue(object component) => Value;

    public override void SetValue(object component, object value) {
        Value = value;
    }

    public override bool ShouldSerializeValue(object component) => false;

    public void SetReadOnly(bool value) {
        _isReadOnly = value;
    }

    public void SetCategory(string category) {
        // A category that TrimToNull turns into null falls back to "General", the same value as
        // the default.
        _category = category.TrimToNull() ?? "General";
    }
}
}
