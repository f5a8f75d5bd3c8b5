namespace VELTETOR.Enterprise.Persistent.Impl.Generators.ViewGenerator;

using DevExpress.Data.Filtering;
using DevExpress.Xpo;

/// <summary>
/// Represents the view property
/// </summary>
public class XPViewProperty : ViewProperty
{
    /// <summary>
    /// Gets or sets the static value.
    /// </summary>
    /// <value>
    /// The static value.
    /// </value>
    public string StaticValue { get; set; }

    /// <summary>
    /// Gets or sets the databse type.
    /// </summary>
    /// <value>
    /// The databse type.
    /// </value>
    public string DatabaseType { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance has static value.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance has static value; otherwise, <c>false</c>.
    /// </value>
    public bool HasStaticValue
    {
        get
        {
            // True only for the two static-value constructors, which turn null or empty input into
            // the literal text "NULL". The property-based constructors set an empty string, so
            // they report false.
            return !string.IsNullOrEmpty(StaticValue);
        }
    }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description { get; set; }

    /// <summary>
    /// None of these constructors sets these internal members, so they keep their defaults until
    /// other code in the assembly assigns them.
    /// </summary>
    internal string OriginalString { get; set; }

    internal string FormattedString { get; set; }

    internal int Index { get; set; }

    internal int EndIndex { get; set; }

    internal bool IsPropertyFoundInSqlText { get; set; }

    /// <summary>
    /// E.g. a.fName, UPPER(a.fName, a.flogin)
    /// </summary>
    /// <param name="name"></param>
    /// <param name="group"></param>
    /// <param name="fetch"></param>
    /// <param name="sorting"></param>
    /// <param name="staticValue"></param>
    /// <param name="databaseType"></param>
    public XPViewProperty(string name, bool group, bool fetch, SortDirection sorting, string staticValue, string databaseType = null) : base(name, sorting, ' ', group, fetch)
    {
        // E.g. DbType fName || DbType concCol
        // E.g. a.fName      || UPPER(a.fName)
        DatabaseType = databaseType;
        // A null or empty static value becomes the SQL literal NULL, so the column always has a
        // value expression and HasStaticValue stays true.
        if (string.IsNullOrEmpty(staticValue))
        {
            StaticValue = "NULL";
        }
        else
        {
            StaticValue = staticValue;
        }
    }

    /// <summary>
    /// E.g. a.fName, UPPER(a.fName, a.flogin)
    /// </summary>
    /// <param name="name"></param>
    /// <param name="group"></param>
    /// <param name="fetch"></param>
    /// <param name="sorting"></param>
    /// <param name="staticValue"></param>
    public XPViewProperty(string name, bool group, bool fetch, SortDirection sorting, string staticValue) : base(name, sorting, ' ', group, fetch)
    {
        // E.g. DbType fName || DbType concCol
        // E.g. a.fName      || UPPER(a.fName)
        if (string.IsNullOrEmpty(staticValue))
        {
            // Same rule as the overload with a database type, but DatabaseType is left null here.
            StaticValue = "NULL";
        }
        else
        {
            StaticValue = staticValue;
        }
    }

    /// <summary>
    /// E.g. x.fName[> 'A']
    /// </summary>
    /// <param name="name"></param>
    /// <param name="property"></param>
    /// <param name="group"></param>
    /// <param name="fetch"></param>
    /// <param name="sorting"></param>
    public XPViewProperty(string name, CriteriaOperator property, bool group, bool fetch, SortDirection sorting) : base(name, sorting, property, group, fetch)
    {
        // An empty string marks a property-backed column: HasStaticValue is false, unlike the
        // "NULL" set by the static-value constructors.
        StaticValue = string.Empty;
    }

    /// <summary>
    /// A fetched, ungrouped and unsorted column, e.g. "Metric_Code" of "Metric.Code".
    /// </summary>
    public XPViewProperty(string name, string property) : this(name, property, false, true, SortDirection.None)
    {
    }

    /// <summary>
    /// E.g. x.fName[> 'A']
    /// </summary>
    /// <param name="name"></param>
    /// <param name="property"></param>
    /// <param name="group"></param>
    /// <param name="fetch"></param>
    /// <param name="sorting"></param>
    public XPViewProperty(string name, string property, bool group, bool fetch, SortDirection sorting) : base(name, sorting, property, group, fetch)
    {
        StaticValue = string.Empty;
    }

    /// <summary>
    /// E.g. x.fName[> 'A']
    /// </summary>
    /// <param name="name"></param>
    /// <param name="property"></param>
    /// <param name="group"></param>
    /// <param name="fetch"></param>
    /// <param name="sorting"></param>
    /// <param name="databaseType"></param>
    public XPViewProperty(string name, string property, bool group, bool fetch, SortDirection sorting, string databaseType) : base(name, sorting, property, group, fetch)
    {
        // Only this overload and the first static-value constructor assign DatabaseType; every
        // other overload leaves it null.
        StaticValue = string.Empty;
        DatabaseType = databaseType;
    }
}
