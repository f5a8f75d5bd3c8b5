/*
 * Checks an XtraReport's data sources, bindings, expressions, calculated fields, data containers
 * and scripts against XPO type metadata, adding a custom-message error to a ReportValidationResult
 * for each problem. The constructor builds shared state once: a reflected handle to XRBinding's
 * non-public IsValidDataSource, a report data context, a map from type info to calculated-field
 * names, and the registered parameter names. Each Validate method walks controls or components,
 * resolves data source and data member through GetDataSource, and sends expression text through
 * ValidateCriteria, which merges extra names into the shared map so earlier calls widen what later
 * calls accept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using DevExpress.Data;
using DevExpress.Data.Browsing;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Native.Data;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Validation.Results;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Data.Filtering;
using VELTETOR.Utils;
using DisplayNameAttribute = System.ComponentModel.DisplayNameAttribute;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable PropertyCanBeMadeInitOnly.Global
namespace VELTETOR.Enterprise.Validation.Reports;
/// <summary>
/// Helper class for XtraReport validations.
/// </summary>
internal sealed class XtraReportMappingHelper
{
    /// <summary>
    ///  Target XtraReport.
    /// </summary>
    /// <value>XtraReport</value>
    private XtraReport Report { get; }
    /// <summary>
    /// MethodInfo for <code>XRBinding.IsValidDataSource</code> method.
    /// </summary>
    public static MethodInfo? IsValidDataSourceMethodInfo { get; private set; }
    /// <summary>
    /// XR Data Context.
    /// </summary>
    /// <value>XRDataContextBase</value>
    private XRDataContextBase DataContext { get; }
    /// <summary>
    /// List of Calculated Properties.
    /// </summary>
    /// <remarks>Key is ElrivioTypeInfo for the corresponding DataSource.DataType.</remarks>
    private Dictionary<ElrivioTypeInfo, HashSet<string>> CalculatedProperties { get; }
    /// <summary>
    /// List of Parameters.
    /// </summary>
    /// <remarks>DataSource.RowCount is there by default.</remarks>
    private HashSet<string> Parameters { get; }
    /// <summary>
    /// Creates new XtraReportMappingHelper instance.
    /// </summary>
    /// <param name="report">Target XtraReport.</param>
    public XtraReportMappingHelper(XtraReport report)
    {
        Report = report;
        // Looked up through reflection because the method is non-public; the property is static,
        // so every new helper overwrites the shared value with the same lookup.
        IsValidDataSourceMethodInfo = typeof(XRBinding).GetMethod("IsValidDataSource", BindingFlags.NonPublic | BindingFlags.Instance);
        // ValidateBindings invokes this handle without a further null check, so it is verified
        // here before anything else is built.
        ElrivioInvalidOperationException.ThrowIfNull(IsValidDataSourceMethodInfo, nameof(IsValidDataSourceMethodInfo));
        XRDataContextServiceBase dataContextServiceBase = new XRDataContextServiceBase(report);
        // The context serves ValidateBindings, through the reflected call, and
        // ValidateDataContainers, through IsDataMemberValid.
        DataContext = dataContextServiceBase.CreateDataContext(new DataContextOptions(true, true)) as XRDataContextBase;
        CalculatedProperties = new Dictionary<ElrivioTypeInfo, HashSet<string>>();
        // The report's own data source is resolved first; its root type info is the key under
        // which calculated fields land when their own data member cannot be resolved to a type. If
        // the report has no DataSourceBase source or it lacks a DataType, no calculated field is
        // registered at all.
        XtraReportDataSourceInfo? reportDataSource = GetDataSource((IDataContainerBase)Report);
        if (report.CalculatedFields != null && reportDataSource?.DataTypeInfo != null)
        {
            foreach (CalculatedField calculatedField in report.CalculatedFields)
            {
                // Each calculated field carries its own data source and data member, resolved the
                // same way as for controls.
                XtraReportDataSourceInfo? dataSource = GetDataSource(calculatedField);
                // No resolvable data member: the field name is filed under the report's root type.
                if (dataSource?.DataMemberInfo == null)
                {
                    if (!CalculatedProperties.TryGetValue(reportDataSource.DataTypeInfo, out HashSet<string>? calculatedFields))
                    {
                        calculatedFields = new HashSet<string>();
                        CalculatedProperties[reportDataSource.DataTypeInfo] = calculatedFields;
                    }
                    calculatedFields.Add(calculatedField.Name);
                }
                else
                {
                    // A list member contributes its element type, otherwise the member's own type;
                    // for a member "Orders" that is a list of Order, the field name is registered
                    // under Order so expressions evaluated per order can see it.
                    ElrivioTypeInfo? typeInfo = dataSource.DataMemberInfo.ListElementTypeInfo ?? dataSource.DataMemberInfo.MemberTypeInfo;
                    // Neither type is known, so fall back to the report's root type, as in the
                    // unresolved case.
                    if (typeInfo == null)
                    {
                        if (!CalculatedProperties.TryGetValue(reportDataSource.DataTypeInfo, out HashSet<string>? calculatedFields))
                        {
                            calculatedFields = new HashSet<string>();
                            CalculatedProperties[reportDataSource.DataTypeInfo] = calculatedFields;
                        }
                        calculatedFields.Add(calculatedField.Name);
                    }
                    else
                    {
                        if (!CalculatedProperties.TryGetValue(typeInfo, out HashSet<string>? calculatedFields))
                        {
                            calculatedFields = new HashSet<string>();
                            CalculatedProperties[typeInfo] = calculatedFields;
                        }
                        calculatedFields.Add(calculatedField.Name);
                    }
                }
            }
        }
        // DataSource.RowCount is always accepted; each report parameter is added with a
        // "Parameters." prefix, so a parameter named StartDate is matched as
        // "Parameters.StartDate".
        Parameters = new HashSet<string>
                     {
                         "DataSource.RowCount"
                     };
        if (report.Parameters != null)
        {
            foreach (Parameter parameter in report.Parameters)
            {
                Parameters.Add("Parameters." + parameter.Name);
            }
        }
    }
    /// <summary>
    /// Validates DataSources.
    /// </summary>
    /// <param name="session">XPO Session.</param>
    /// <param name="result"><see cref="ReportValidationResult"/></param>
    public void ValidateDataSources(Session session, ReportValidationResult result)
    {
        // Data source names already checked; a source reachable both from the component storage
        // and from several controls is validated once, and a second source with the same name is
        // skipped.
        HashSet<string> validatedDataSources = new HashSet<string>();
        void ValidateBaseDataSource(DataSourceBase dataSource)
        {
            if (!validatedDataSources.Contains(dataSource.Name))
            {
                // Without a DataType nothing can be checked against metadata, so only the presence
                // of an object type name or a criteria string is reported; a source with neither
                // passes silently.
                if (dataSource.DataType == null)
                {
                    // ReSharper disable once UseStringInterpolation
                    if (!string.IsNullOrWhiteSpace(dataSource.ObjectTypeName))
                    {
                        string message = $"Data source '{dataSource.Name}' doesn't have DataType. Objec type name is '{dataSource.ObjectTypeName}'.";
                        result.AddCustomMessageError(message, true);
                    }
                    else if (!string.IsNullOrWhiteSpace(dataSource.CriteriaString))
                    {
                        // ReSharper disable once UseStringInterpolation
                        string message = $"Data source '{dataSource.Name}' doesn't have DataType, but has Criteria. Objec type name is '{dataSource.ObjectTypeName}'. Criteria: {dataSource.CriteriaString}";
                        result.AddCustomMessageError(message, true);
                    }
                }
                else
                {
                    // The criteria is parsed and checked against the data type; a blank criteria
                    // string is not checked.
                    if (!string.IsNullOrWhiteSpace(dataSource.CriteriaString))
                    {
                        bool isValid = ValidateCriteria(session, dataSource.DataType, dataSource.CriteriaString).IsValid;
                        if (!isValid)
                        {
                            // ReSharper disable once UseStringInterpolation
                            string message = $"Data source '{dataSource.Name}' has invalid criteria.{Environment.NewLine}TargetType: {dataSource.DataType.FullName}{Environment.NewLine}Criteria: {dataSource.CriteriaString}";
                            result.AddCustomMessageError(message, true);
                        }
                    }
                }
                // Sorting on a collection source is checked even when DataType is null, after
                // reporting the missing type once more.
                if (dataSource is CollectionDataSource)
                {
                    if (dataSource.Sorting != null && dataSource.Sorting.Count > 0)
                    {
                        if (dataSource.DataType == null)
                        {
                            string message = $"Data source '{dataSource.Name}' doesn't have DataType. Objec type name is '{dataSource.ObjectTypeName}'.";
                            result.AddCustomMessageError(message, true);
                        }
                        foreach (SortProperty sortProperty in dataSource.Sorting)
                        {
                            CriteriaWrapperValidationResult criteriaWrapperValidationResult = ValidateCriteria(session, dataSource.DataType, sortProperty.PropertyName);
                            if (!criteriaWrapperValidationResult.IsValid)
                            {
                                string message = $"Invalid Sorting '{sortProperty.PropertyName}' in the '{dataSource.Name}' data source!";
                                result.AddCustomMessageError(message, true);
                            }
                        }
                    }
                }
                else if (dataSource is ViewDataSource { DataType: not null } viewDataSource)
                {
                    // Names of the view's properties, collected while each property expression is
                    // checked.
                    List<string> publicAndCalculatedProperties = new List<string>();
                    foreach (ViewProperty viewProperty in viewDataSource.Properties)
                    {
                        string messageTitle = "Expression for the property '" + viewProperty.Name + "' in the data source";
                        string dataSourceName = dataSource.Name;
                        // Each view property expression is checked against the underlying
                        // persistent type; failures are reported under the data source name.
                        CriteriaWrapperValidationResult criteriaResult = ValidateCriteria(session, viewDataSource.DataType!, viewProperty.Expression);
                        HandleInvalidExpression(result, criteriaResult, dataSourceName, viewProperty.Expression, messageTitle);
                        publicAndCalculatedProperties.Add(viewProperty.Name);
                    }
                    ElrivioTypeInfo typeInfo = XpoCache.FindTypeInfo(viewDataSource.DataType!);
                    Dictionary<ElrivioTypeInfo, List<string>> fields = new Dictionary<ElrivioTypeInfo, List<string>>
                                                                   {
                                                                       [typeInfo] = publicAndCalculatedProperties
                                                                   };
                    // Sort names are validated with the view property names passed as fields and
                    // searchOnlyWithinCustomProperties set to true; ValidateCriteria merges those
                    // names into the shared calculated-property map, where they remain for later
                    // calls.
                    foreach (SortProperty sortProperty in dataSource.Sorting)
                    {
                        CriteriaWrapperValidationResult criteriaWrapperValidationResult = ValidateCriteria(session, dataSource.DataType, sortProperty.PropertyName, fields, false, true);
                        if (!criteriaWrapperValidationResult.IsValid)
                        {
                            // ReSharper disable once UseStringInterpolation
                            string message = $"Invalid Sorting '{sortProperty.PropertyName}' in the '{dataSource.Name}' data source!";
                            result.AddCustomMessageError(message, true);
                        }
                    }
                }
                validatedDataSources.Add(dataSource.Name);
            }
        }
        // Data sources in the component storage are checked first, including ones that no control
        // uses.
        foreach (IComponent component in Report.ComponentStorage)
        {
            if (component is DataSourceBase dataSource)
            {
                ValidateBaseDataSource(dataSource);
            }
        }
        // Then every control with expression bindings must resolve a data source; that source is
        // checked (skipped if already seen) and its data member must resolve when the source has a
        // DataType.
        foreach (XRControl control in Report.AllControls<XRControl>())
        {
            if (control.ExpressionBindings.Count != 0)
            {
                XtraReportDataSourceInfo? controlDataSource = GetDataSource(control);
                if (controlDataSource == null)
                {
                    string message = "Control '" + control.Name + "' doesn't have data source.";
                    result.AddCustomMessageError(message, true);
                }
                else
                {
                    ValidateBaseDataSource(controlDataSource.DataSource);
                    // A non-blank DataMember on a typed source that GetDataSource could not
                    // resolve to a member means some path segment was not found.
                    if (controlDataSource.DataSource.DataType != null && !string.IsNullOrWhiteSpace(controlDataSource.DataMember) && controlDataSource.DataMemberInfo == null)
                    {
                        result.AddCustomMessageError($"DataSource '{controlDataSource.DataSource.Name}' has invalid DataMember '{controlDataSource.DataMember}'.", true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Validates bindings.
    /// </summary>
    /// <param name="result"><see cref="ReportValidationResult"/></param>
    public void ValidateBindings(ReportValidationResult result)
    {
        // Only XRBinding entries in DataBindings are checked here; expression bindings are handled
        // by ValidateExpressions.
        foreach (XRControl control in Report.AllControls<XRControl>())
        {
            foreach (XRBinding binding in control.DataBindings)
            {
                try
                {
                    // The non-public IsValidDataSource is invoked with the shared data context; a
                    // false result is reported with the display name of the bound property and the
                    // binding's DataMember.
                    if (!(bool)IsValidDataSourceMethodInfo!.Invoke(binding, new[] { DataContext }))
                    {
                        string propertyName = GetPropertyName(control, binding.PropertyName);
                        string message = $"Invalid binding for control '{control.Name}'.{Environment.NewLine}PropertyName: {propertyName}{Environment.NewLine}DataMember: {binding.DataMember}";
                        result.AddCustomMessageError(message, true);
                    }
                }
                catch (Exception exception)
                {
                    // Any exception, including one thrown inside the reflected call, is reported
                    // as an error so the remaining bindings are still checked.
                    result.AddCustomMessageError($"Error while validating data binding's property name'{binding.PropertyName}'. ERROR:{Environment.NewLine}{exception}", true);
                }
            }
        }
    }
    /// <summary>
    /// Resolves the data source of a control: a control that is itself a data container uses its
    /// own settings, otherwise the owning report's are used.
    /// </summary>
    private XtraReportDataSourceInfo? GetDataSource(XRControl control)
    {
        if (control is IDataContainerBase dataContainer)
        {
            return GetDataSource(dataContainer);
        }
        return GetDataSource((IDataContainerBase)control.Report);
    }
    /// <summary>
    /// Builds an XtraReportDataSourceInfo for a component, or returns null when its data source is
    /// not a DataSourceBase. It also resolves the dotted DataMember into a member and an effective
    /// data type.
    /// </summary>
    private XtraReportDataSourceInfo? GetDataSource(IDataContainerBase component)
    {
        XtraReportDataSourceInfo? result = null;
        object? dataSource = component.DataSource;
        string? dataMember = component.DataMember;
        // When the component implements IEffectiveDataContainer, its effective data source and
        // member replace the values set directly on it.
        if (component is IEffectiveDataContainer effectiveDataContainer)
        {
            dataSource = effectiveDataContainer.GetEffectiveDataSource();
            dataMember = effectiveDataContainer.GetEffectiveDataMember();
        }
        if (dataSource is DataSourceBase dataSourceBase)
        {
            ElrivioMemberInfo? dataMemberInfo = null;
            Type? effectiveDataType = dataSourceBase.DataType;
            // The member path is resolved only when both a data member and a root DataType are
            // present; otherwise DataMemberInfo stays null and the effective type is the root
            // type.
            if (!string.IsNullOrWhiteSpace(dataMember) && dataSourceBase.DataType != null)
            {
                string[] dataMemberParts = dataMember.Split('.');
                ElrivioTypeInfo currentInfo = XpoCache.FindTypeInfo(dataSourceBase.DataType);
                if (dataMemberParts.Length == 1)
                {
                    dataMemberInfo = currentInfo.FindMember(dataMemberParts[0]);
                }
                else
                {
                    // Multi-part path: each part is looked up on the type reached so far, moving
                    // to the member's type or, if that is null, its list element type. A part that
                    // is not found leaves the next step with no type, which ends the walk with
                    // DataMemberInfo null. For "A.B", A is found on the root type and B on A's
                    // type, and B's info is the result.
                    ElrivioTypeInfo? temp = currentInfo;
                    for (int i = 0; i < dataMemberParts.Length; i++)
                    {
                        string part = dataMemberParts[i];
                        if (temp == null)
                        {
                            dataMemberInfo = null;
                            break;
                        }
                        dataMemberInfo = temp.FindMember(part);
                        temp = dataMemberInfo?.MemberTypeInfo;
                        temp ??= dataMemberInfo?.ListElementTypeInfo;
                    }
                }
                // The effective type prefers the resolved member's list element type over its
                // member type, so a collection member yields the type of its items; with neither,
                // the root type is kept.
                if (dataMemberInfo != null)
                {
                    if (dataMemberInfo.ListElementTypeInfo != null)
                    {
                        effectiveDataType = dataMemberInfo.ListElementTypeInfo.Type;
                    }
                    else if (dataMemberInfo.MemberTypeInfo != null)
                    {
                        effectiveDataType = dataMemberInfo.MemberTypeInfo.Type;
                    }
                }
            }
            // DataTypeInfo describes the root DataType, not the type reached through the data
            // member, and is null without a DataType.
            result = new XtraReportDataSourceInfo
                     {
                         DataSource = dataSourceBase,
                         DataMember = dataMember,
                         DataMemberInfo = dataMemberInfo,
                         EffectiveDataType = effectiveDataType,
                         DataTypeInfo = dataSourceBase != null && dataSourceBase.DataType != null ? XpoCache.FindTypeInfo(dataSourceBase.DataType) : null,
                     };
        }
        return result;
    }
    /// <summary>
    /// Validates calculated fields.
    /// </summary>
    /// <param name="session">XPO Session.</param>
    /// <param name="result"><see cref="ReportValidationResult"/></param>
    public void ValidateCalculatedFields(Session session, ReportValidationResult result)
    {
        // Each calculated field's expression is validated against its effective type, the root
        // type narrowed by its data member; fields whose data source does not resolve to a
        // DataSourceBase are skipped without an error.
        foreach (CalculatedField calculatedField in Report.CalculatedFields)
        {
            XtraReportDataSourceInfo? controlDataSource = GetDataSource(calculatedField);
            if (controlDataSource != null)
            {
                CriteriaWrapperValidationResult criteriaResult = ValidateCriteria(session, controlDataSource.EffectiveDataType!, calculatedField.Expression);
                HandleInvalidExpression(result, criteriaResult, calculatedField.Name, calculatedField.Expression, "Calculated field");
            }
        }
    }
    /// <summary>
    /// Turns a failed criteria result into one message per invalid property and one per
    /// unregistered parameter, each sorted by name so the output order is stable. expressionName is
    /// the control, field or data source name and fieldName the label, so the defaults give
    /// "Invalid Expression for control 'label1'.".
    /// </summary>
    private void HandleInvalidExpression(ReportValidationResult result, CriteriaWrapperValidationResult criteriaResult, string expressionName, string expression, string fieldName = "Expression for control")
    {
        if (!criteriaResult.IsValid)
        {
            if (criteriaResult.InvalidProperties != null)
            {
                foreach (var invalidProperty in criteriaResult.InvalidProperties.OrderBy(x => x.PropertyName))
                {
                    // Names under "DataSource." such as "DataSource.CurrentRowIndex" are not
                    // reported, while a null name or the bare "DataSource." prefix is.
                    if (invalidProperty.PropertyName == null || !invalidProperty.PropertyName.StartsWith("DataSource.") || invalidProperty.PropertyName == "DataSource.")
                    {
                        StringBuilder error = new StringBuilder();
                        error.AppendLine($"Invalid {fieldName} '{expressionName}'.");
                        error.AppendLine($"Expression: {expression}");
                        error.AppendLine($"Error Message: The property '{invalidProperty.PropertyName}' was not found within the '{invalidProperty.Type?.FullName}' class!");
                        result.AddCustomMessageError(error.ToString(), true);
                    }
                }
            }
            if (criteriaResult.InvalidRegisteredParameters != null)
            {
                foreach (string invalidParameter in criteriaResult.InvalidRegisteredParameters.OrderBy(x => x))
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine($"Invalid {fieldName} '{expressionName}'.");
                    message.AppendLine($"Expression: {expression}");
                    message.AppendLine($"Error Message: Parameter '{invalidParameter}' is not registered.");
                    result.AddCustomMessageError(message.ToString(), true);
                }
            }
        }
    }
    /// <summary>
    /// Validates expressions.
    /// </summary>
    /// <param name="session">XPO Session.</param>
    /// <param name="result"><see cref="ReportValidationResult"/></param>
    public void ValidateExpressions(Session session, ReportValidationResult result)
    {
        foreach (XRControl control in Report.AllControls<XRControl>())
        {
            // Page breaks are skipped even when they carry expression bindings.
            if (control.ExpressionBindings.Count > 0 && control is not XRPageBreak)
            {
                XtraReportDataSourceInfo? controlDataSource = GetDataSource(control);
                if (controlDataSource == null)
                {
                    string message = "Control '" + control.Name + "' doesn't have data source.";
                    result.AddCustomMessageError(message, true);
                }
                else
                {
                    bool hasViewDataSource = false;
                    Dictionary<ElrivioTypeInfo, List<string>> fields = new Dictionary<ElrivioTypeInfo, List<string>>();
                    // For a view source, its property names are registered for its type and
                    // hasViewDataSource is later passed as searchOnlyWithinCustomProperties, as
                    // for view sorting in ValidateDataSources.
                    if (controlDataSource.DataSource is ViewDataSource viewDataSource)
                    {
                        hasViewDataSource = true;
                        ElrivioTypeInfo typeInfo = XpoCache.FindTypeInfo(viewDataSource.DataType!);
                        List<string> publicAndCalculatedProperties = new List<string>();
                        foreach (ViewProperty viewProperty in viewDataSource.Properties)
                        {
                            publicAndCalculatedProperties.Add(viewProperty.Name);
                        }
                        fields[typeInfo] = publicAndCalculatedProperties;
                    }
                    // Walks up the parent chain looking for a DetailBand or DetailReportBand
                    // ancestor; the first check is on the control's own parent, and the walk ends
                    // when a parent is null.
                    bool containingInstanceIsDetailsBand = false;
                    XRControl? temp = control;
                    do
                    {
                        if (temp.Parent is DetailBand or DetailReportBand)
                        {
                            containingInstanceIsDetailsBand = true;
                            break;
                        }
                        temp = temp.Parent;
                    }
                    while (temp != null);
                    foreach (ExpressionBinding expressionBinding in control.ExpressionBindings)
                    {
                        string propertyName = GetPropertyName(control, expressionBinding.PropertyName);
                        // Inside a detail band the expression is first checked against the root
                        // DataType; only if that fails is it rechecked against the effective type
                        // from the data member, and only the second result is reported. For a
                        // source of type Order with DataMember "Lines", "[Quantity]" that exists
                        // only on the line type fails the first check and passes the second, so no
                        // error is added.
                        if (containingInstanceIsDetailsBand)
                        {
                            CriteriaWrapperValidationResult criteriaWrapperValidationResult = ValidateCriteria(session, controlDataSource.DataSource.DataType!, expressionBinding.Expression, fields, true, hasViewDataSource);
                            if (!criteriaWrapperValidationResult.IsValid)
                            {
                                criteriaWrapperValidationResult = ValidateCriteria(session, controlDataSource.EffectiveDataType!, expressionBinding.Expression, fields, true, hasViewDataSource);
                                HandleInvalidExpression(result, criteriaWrapperValidationResult, control.Name, expressionBinding.Expression);
                            }
                        }
                        else
                        {
                            // Outside a detail band only the root DataType is used, so the data
                            // member plays no part.
                            CriteriaWrapperValidationResult criteriaWrapperValidationResult = ValidateCriteria(session, controlDataSource.DataSource.DataType!, expressionBinding.Expression, fields, true, hasViewDataSource);
                            HandleInvalidExpression(result, criteriaWrapperValidationResult, control.Name, expressionBinding.Expression);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Validates data containers.
    /// </summary>
    /// <param name="result"><see cref="ReportValidationResult"/></param>
    public void ValidateDataContainers(ReportValidationResult result)
    {
        foreach (XRControl control in Report.AllControls<XRControl>())
        {
            try
            {
                // Only data containers with a non-empty DataMember are checked; the effective data
                // source is passed to the data context.
                if (control is IDataContainer dataContainer && !string.IsNullOrEmpty(dataContainer.DataMember))
                {
                    object? dataSource = dataContainer.GetEffectiveDataSource();
                    bool isValid = DataContext.IsDataMemberValid(dataSource, dataContainer.DataMember);
                    if (!isValid)
                    {
                        // When the data context rejects the member on a typed collection source,
                        // the path is rechecked against type metadata: each part must be found,
                        // stepping into the list element type for list members and the member type
                        // otherwise. For "Orders.Customer", Orders is looked up on the root type
                        // and Customer on the Orders element type; the member is valid only if
                        // both are found.
                        if (dataSource is CollectionDataSource { DataType: { } } collectionDataSource)
                        {
                            ElrivioTypeInfo temp = XpoCache.FindTypeInfo(collectionDataSource.DataType);
                            string[] dataMemberParts = dataContainer.DataMember.Split('.');
                            int i = 0;
                            bool memberFound = false;
                            ElrivioTypeInfo? current = temp;
                            for (; i < dataMemberParts.Length; i++)
                            {
                                memberFound = true;
                                string part = dataMemberParts[i];
                                ElrivioMemberInfo? info = current?.FindMember(part);
                                if (info == null)
                                {
                                    memberFound = false;
                                    break;
                                }
                                current = info.IsList ? info.ListElementTypeInfo : info.MemberTypeInfo;
                            }
                            isValid = memberFound;
                        }
                    }
                    if (!isValid)
                    {
                        string propertyName = GetPropertyName(control, "DataMember");
                        string message = $"Invalid data member of the data container (control) '{control.Name}'. PropertyName: {propertyName}. Data Member: {dataContainer.DataMember}";
                        result.AddCustomMessageError(message, true);
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception for one control is reported and the loop moves on to the next
                // control.
                result.AddCustomMessageError($"Error while validating data container for '{control.Name}'. ERROR:{Environment.NewLine}{exception}", true);
            }
        }
    }
    /// <summary>
    /// Validates Criteria.
    /// </summary>
    /// <param name="session">XPO Session.</param>
    /// <param name="objectType">Target type.</param>
    /// <param name="criteria">Criteria.</param>
    /// <param name="fields">Fields that should be distinct.</param>
    /// <param name="alwaysEnablePropertyPath"><see cref="CriteriaWrapperBase.AlwaysEnablePropertyPath"/></param>
    /// <param name="searchOnlyWithinCustomProperties"><see cref="ElrivioCriteriaWrapper.SearchOnlyWithinCustomProperties"/></param>
    /// <returns><see cref="CriteriaWrapperValidationResult"/></returns>
    public CriteriaWrapperValidationResult ValidateCriteria(Session session, Type objectType, string criteria, Dictionary<ElrivioTypeInfo, List<string>>? fields = null, bool alwaysEnablePropertyPath = false, bool searchOnlyWithinCustomProperties = false)
    {
        CriteriaWrapperValidationResult result;
        // Blank criteria are not parsed; a new empty result is returned.
        if (!string.IsNullOrWhiteSpace(criteria))
        {
            // This is the same dictionary as CalculatedProperties, not a copy: names merged from
            // fields stay registered for every later call on this helper, across types and
            // methods.
            Dictionary<ElrivioTypeInfo, HashSet<string>> calculatedProperties = CalculatedProperties;
            if (fields != null)
            {
                foreach (KeyValuePair<ElrivioTypeInfo, List<string>> field in fields)
                {
                    if (!calculatedProperties.TryGetValue(field.Key, out HashSet<string>? publicAndCalculatedProperties))
                    {
                        publicAndCalculatedProperties = new HashSet<string>();
                        calculatedProperties[field.Key] = publicAndCalculatedProperties;
                    }
                    publicAndCalculatedProperties.AddRange(field.Value);
                }
            }
            // The parsed operator is checked by ElrivioCriteriaWrapper against the object type,
            // the calculated-property map and the registered parameter names from the constructor.
            CriteriaOperator criteriaOperator = XpoObjectInCriteriaProcessingHelper.ParseCriteria(session, criteria);
            ElrivioCriteriaWrapper criteriaWrapper = new ElrivioCriteriaWrapper(objectType, criteriaOperator, calculatedProperties, Parameters)
                                                 {
                                                     SearchOnlyWithinCustomProperties = searchOnlyWithinCustomProperties,
                                                     AlwaysEnablePropertyPath = alwaysEnablePropertyPath
                                                 };
            result = criteriaWrapper.Validate();
        }
        else
        {
            result = new CriteriaWrapperValidationResult();
        }
        return result;
    }
    /// <summary>
    /// Validates scripts.
    /// </summary>
    /// <param name="result"><see cref="ReportValidationResult"/></param>
    public void ValidateScripts(ReportValidationResult result)
    {
        // Each script error that is not a warning becomes an error message; warnings are dropped.
        foreach (DevExpress.XtraReports.Scripting.ScriptError error in Report.ValidateScripts())
        {
            if (!error.IsWarning)
            {
                string message = $"Invalid script '{error.FileName}'. {Environment.NewLine} Error message: {error.ErrorText}";
                result.AddCustomMessageError(message, true);
            }
        }
    }
    /// <summary>
    /// Maps a property name to the text of its DisplayNameAttribute via TypeDescriptor when such a
    /// descriptor and attribute are found, otherwise returns the name unchanged; used to label
    /// messages.
    /// </summary>
    private string? GetPropertyName(object component, string? propertyName)
    {
        // ReSharper disable once ReplaceWithSingleCallToGetOrDefault
        PropertyDescriptor? property = TypeDescriptor.GetProperties(component)[propertyName!];
        if (property != null)
        {
            DisplayNameAttribute? displayName = GetAttribute<DisplayNameAttribute>(property.Attributes);
            if (displayName != null)
            {
                return displayName.DisplayName;
            }
        }
        return propertyName;
    }
    /// <summary>
    /// Typed lookup in an attribute collection by attribute type, cast with as so a mismatch gives
    /// null.
    /// </summary>
    private T? GetAttribute<T>(AttributeCollection attributes) where T : Attribute
    {
        return attributes[typeof(T)] as T;
    }
}
