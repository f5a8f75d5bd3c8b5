/*
 * Checks stored application artifacts for broken references and collects what it finds: stored
 * views and their columns, dashboards, notification templates, reports, application-model
 * appearance rules and list views, saved objects, persistent aliases and XPO model attributes.
 * Most public Validate methods return typed result objects built by the result classes' Add
 * methods, while the database, alias and model checks return a plain text report or null. Many
 * checks look names up in type info, and others make the database parse an expression by reading
 * the Count of a one-row ElrivioXPView, treating any exception as an error. The editor lists and
 * bulk skip criteria are built lazily through protected virtual Create methods, which a subclass
 * can override. Instances come from CreateValidator, which creates whatever type the static
 * DefaultValidatorType holds.
 */
#nullable enable

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.NonPersistent;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Validation.Dashboards;
using VELTETOR.Enterprise.Validation.PersistentAliases;
using VELTETOR.Enterprise.Validation.Reports;
using VELTETOR.Enterprise.Validation.Results;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Data;
using VELTETOR.Enterprise.Xpo.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace VELTETOR.Enterprise.Validation
{
    /// <summary>
    /// Callers get instances through CreateValidator, because the only constructor is protected. A
    /// subclass changes behaviour by overriding the Create methods that supply editor lists and
    /// skip criteria; the validation methods themselves are not virtual.
    /// </summary>
    public class ApplicationValidator
    {
        private const string THIS_CONSTATNT = "'@This.";
        /// <summary>
        /// Static, so one value serves the whole process. CreateValidator reads it on every call,
        /// so a change made through ChangeValidatorType affects only validators created afterwards,
        /// not instances that already exist.
        /// </summary>
        public static Type DefaultValidatorType { get; private set; } = typeof(ApplicationValidator);

        /// <summary>
        /// Shared split character for the semicolon-separated subscriber, property and event lists
        /// in ValidateNotificationTemplate. Because it is shared and static, it must not be
        /// modified.
        /// </summary>
        private static readonly char[] separator = new char[] { ';' };

        /// <summary>
        /// Each editor list is built once, on first access, and then cached for the life of the
        /// instance.
        /// </summary>
        private List<string>? availablePropertyEditors;
        /// <summary>
        /// ValidateColumns tests each column's editor type against this list by substring
        /// containment, so the list entries are full type names and a column's stored type string
        /// only has to contain one of them.
        /// </summary>
        public IReadOnlyList<string> AvailablePropertyEditors
        {
            get
            {
                if (availablePropertyEditors == null)
                {
                    // The virtual factory is called only once per instance, so an override's list
                    // is fixed at first access and a later change to what the override would
                    // return is not seen.
                    availablePropertyEditors = CreateAvailablePropertyEditors();
                }

                return availablePropertyEditors;
            }
        }
        /// <summary>
        /// Returns a new list on every call, and the getter keeps the first one. An override can
        /// add names or drop them; because matching is by containment, a shorter entry also accepts
        /// every longer type string that contains it.
        /// </summary>
        protected virtual List<string> CreateAvailablePropertyEditors()
        {
            // Collect all necessary types from the PropertyEditor gridview (https://documents.devexpress.com/eXpressAppFramework/CustomDocument116841). Save selected values in txt file and copy them here.
            // Full names are neccessary to distinguish between VELTETOR propery editors and their original propery editors from XAF (e.g. BooleanPropertyEditor vs VELTETOR.Enterprise.Xaf.Win.Editors.BooleanPropertyEditor).
            return new List<string>()
            {
                "VELTETOR.Enterprise.Xaf.Win.Editors.StringPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.AsyncImageGridListEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.DateTimeWithoutActualButtonPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.DoublePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.DurationPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.EnumPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.FilteredTypePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.FloatPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ImageBooleanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.LabelControlEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.NullableBooleanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.BooleanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.OpenFilePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.PercentPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.UriPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioEnumPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.DateTimePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.IntegerPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.DecimalPropertyEditorWithoutCurrency",
                "VELTETOR.Enterprise.Xaf.Win.Editors.LongPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Controls.JiraTimeSpanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.DoubleAsTimeSpan.DoubleAsJiraTimeSpanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.TagListPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.FileSizeEditPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.Scheduler.ReportDeliveryRecurrenceInfoPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.Scheduler.SchedulerFixedIntervalRecurrenceInfoPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.Scheduler.SchedulerHourlyRecurrenceInfoPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioPersonLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.PermissionPolicyUserLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioObjectPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.DocumentLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ProgressBarPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioImagePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioSvgImagePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.TimeEditor.TimeEditPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioComboBoxPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioCharPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioBytePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.BusinessModelTypePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.XafActionPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioCustomPropertiesEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.TreeLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.TreeChooserPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.DatePropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.DecimalPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.TypePropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.FloatPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.StringPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.BooleanPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.IntegerPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.LongPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.EnumPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.LookupPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.ObjectPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.ImagePropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.DefaultPropertyEditor",
                "DevExpress.ExpressApp.Win.Editors.ElrivioPopupCriteriaPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.MultiChoiseEnumPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.DMS.Win.Editors.DocumentLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.DMS.Win.Editors.ProgressBarPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.StringPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.AsyncImageGridListEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.DateTimeWithoutActualButtonPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.DoublePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.DurationPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.EnumPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.FilteredTypePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.FloatPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.ImageBooleanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.LabelControlEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.NullableBooleanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.BooleanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.OpenFilePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.PercentPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.UriPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.MultiChoiseEnumPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.DateTimePropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.IntegerPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.DecimalPropertyEditorWithoutCurrency",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.LongPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Controls.JiraTimeSpanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.DoubleAsTimeSpan.DoubleAsJiraTimeSpanPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.TagListPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.FileSizeEditPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.Scheduler.ReportDeliveryRecurrenceInfoPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.Scheduler.SchedulerFixedIntervalRecurrenceInfoPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.Scheduler.SchedulerHourlyRecurrenceInfoPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.ElrivioPersonLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.PermissionPolicyUserLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.ElrivioObjectPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.ElrivioLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.DocumentLookupPropertyEditor",
                "VELTETOR.Enterprise.Xaf.Modules.General.Win.Editors.ProgressBarPropertyEditor",
            };
        }

        /// <summary>
        /// Cached list editor type names, filled on the first read of AvailableListEditors and kept
        /// for the life of the instance.
        /// </summary>
        private List<string>? availableListEditors;
        /// <summary>
        /// Read only by ValidateStoredView, which accepts a list view EditorType when it contains
        /// any of these names as a substring.
        /// </summary>
        private IReadOnlyList<string> AvailableListEditors
        {
            get
            {
                if (availableListEditors == null)
                {
                    availableListEditors = CreateAvailableListEditors();
                }

                return availableListEditors;
            }
        }
        /// <summary>
        /// Returns a new list each call; an override may replace it. Because the check is
        /// containment, a type string that includes an assembly name after the full type name still
        /// passes.
        /// </summary>
        protected virtual List<string> CreateAvailableListEditors()
        {
            // Same as for AvailablePropertyEditors above.
            return new List<string>()
            {
                "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioGridListEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.CheckedListEditor.PersistentCheckedListEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.CheckedListEditor.NonPersistentCheckedListEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.Scheduler.GanttListEditor",
                "DevExpress.ExpressApp.Chart.Win.ChartListEditor",
                "DevExpress.ExpressApp.Win.Editors.GridListEditor",
                "DevExpress.ExpressApp.TreeListEditors.Win.TreeListEditor",
                "VELTETOR.Enterprise.Xaf.Win.Editors.Scheduler.GanttListEditor",
                "DevExpress.ExpressApp.Scheduler.Win.SchedulerListEditor",
                "DevExpress.ExpressApp.PivotGrid.Win.PivotGridListEditor",
            };
        }

        /// <summary>
        /// Cached skip criteria for notification templates, filled on the first read of the
        /// property below.
        /// </summary>
        private List<CriteriaOperator>? notificationTemplatesToSkipInBulkValidation;
        /// <summary>
        /// ValidateAllNotificationTemplates skips a template that fits at least one of these
        /// criteria, unless its force flag is set. The default is an empty list, so nothing is
        /// skipped.
        /// </summary>
        public IReadOnlyList<CriteriaOperator> NotificationTemplatesToSkipInBulkValidation
        {
            get
            {
                if (notificationTemplatesToSkipInBulkValidation == null)
                {
                    notificationTemplatesToSkipInBulkValidation = CreateCriteriaForNotificationTemplatesToSkip();
                }

                return notificationTemplatesToSkipInBulkValidation;
            }
        }
        /// <summary>
        /// Returns a new, empty list by default. Each criterion is tested with Fit against every
        /// template during bulk validation, so an override should keep the list short.
        /// </summary>
        protected virtual List<CriteriaOperator> CreateCriteriaForNotificationTemplatesToSkip()
        {
            // Overload this method to define which NotificationTemplates should be skipped in bulk validation (e.g. Overdue Bugs).
            return new List<CriteriaOperator>();
        }

        /// <summary>
        /// Cached dashboard skip criteria, filled on first read of
        /// DashbaordsToSkipInBulkValidation.
        /// </summary>
        private List<CriteriaOperator>? dashbaordsToSkipInBulkValidation;
        /// <summary>
        /// ValidateAllDashboards leaves out any dashboard that fits one of these criteria unless
        /// forceValidationOfAllDashboards is true. An empty list means every dashboard is
        /// validated.
        /// </summary>
        public IReadOnlyList<CriteriaOperator> DashbaordsToSkipInBulkValidation
        {
            get
            {
                if (dashbaordsToSkipInBulkValidation == null)
                {
                    dashbaordsToSkipInBulkValidation = CreateCriteriaForDashboardsToSkip();
                }

                return dashbaordsToSkipInBulkValidation;
            }
        }
        /// <summary>
        /// Default is an empty list, so every dashboard is validated in bulk runs.
        /// </summary>
        protected virtual List<CriteriaOperator> CreateCriteriaForDashboardsToSkip()
        {
            // Overload this method to define which Dashboards should be skipped in bulk validation (e.g. Overdue Bugs).
            return new List<CriteriaOperator>();
        }

        /// <summary>
        /// Cached report skip criteria, filled on first read of ReportsToSkipInBulkValidation.
        /// </summary>
        private List<CriteriaOperator>? reportsToSkipInBulkValidation;
        /// <summary>
        /// ValidateAllReports skips reports that fit any of these criteria unless
        /// forceValidationOfAllReports is true. An empty list means no report is skipped.
        /// </summary>
        public IReadOnlyList<CriteriaOperator> ReportsToSkipInBulkValidation
        {
            get
            {
                if (reportsToSkipInBulkValidation == null)
                {
                    reportsToSkipInBulkValidation = CreateCriteriaForReportsToSkip();
                }

                return reportsToSkipInBulkValidation;
            }
        }
        /// <summary>
        /// Default is an empty list, so every report is validated unless an override adds criteria.
        /// </summary>
        protected virtual List<CriteriaOperator> CreateCriteriaForReportsToSkip()
        {
            // Overload this method to define which Reports should be skipped in bulk validation (e.g. Dynamic ListView).
            return new List<CriteriaOperator>();
        }


        #region Constructor
        /// <summary>
        /// Protected, so CreateValidator must ask Activator for non-public constructors. A subclass
        /// needs a parameterless constructor to be created that way.
        /// </summary>
        protected ApplicationValidator()
        {
        }
        #endregion Constructor


        #region Validation - Column

        /// <summary>
        /// An iterator, so no column is checked until the caller enumerates the result, and
        /// enumerating twice runs the checks twice. Each column gets one result, in input order.
        /// The Id, editor type and property name checks are independent, so one column can collect
        /// several errors.
        /// </summary>
        public IEnumerable<StoredHeaderColumnValidationResult> ValidateColumns(ElrivioTypeInfo typeInfo, IEnumerable<StoredColumnData> columns)
        {
            foreach (var column in columns)
            {
                var columnResult = new StoredHeaderColumnValidationResult(column);

                if (string.IsNullOrWhiteSpace(column.Id))
                {
                    columnResult.AddNullPropertyError(nameof(column.Id), true);
                }

                // A blank editor type is only reported as missing; the type check in
                // ValidatePropertyEditor then does nothing for that column.
                if (string.IsNullOrWhiteSpace(column.PropertyEditorType))
                {
                    columnResult.AddNullPropertyError(nameof(column.PropertyEditorType), true);
                }
                else
                {
                    // A substring match is used, so a type string that contains an assembly suffix
                    // after the full type name still matches the list.
                    if (!AvailablePropertyEditors.Any(x => column.PropertyEditorType!.Contains(x)))
                    {
                        columnResult.AddTypeNotFoundError(column.PropertyEditorType!, nameof(column.PropertyEditorType));
                    }
                }

                if (string.IsNullOrWhiteSpace(column.PropertyName))
                {
                    columnResult.AddNullPropertyError(nameof(column.PropertyName), true);
                }
                else
                {
                    // The name is resolved against the stored view's target type info. When it is
                    // not found, no editor type rule can be applied, so the mismatch check is
                    // skipped.
                    var member = typeInfo.FindMember(column.PropertyName!);
                    if (member == null)
                    {
                        columnResult.AddPropertyNotFoundError(typeInfo.Type, column.PropertyName!, true);
                    }
                    else
                    {
                        // Runs only after the member is found, because the editor rules compare
                        // against member.UnderlyingMemberType.
                        ValidatePropertyEditor(columnResult, member, column);
                    }
                }

                yield return columnResult;
            }
        }

        /// <summary>
        /// Maps an editor's short name to the member types it accepts and adds an
        /// InvalidPropertyEditorType error on a mismatch. For example,
        /// "...Editors.IntegerPropertyEditor" on a long member gives shortName
        /// "IntegerPropertyEditor", the int/uint/ushort/short test fails, and the error names the
        /// property and that short name.
        /// </summary>
        private void ValidatePropertyEditor(StoredHeaderColumnValidationResult columnResult, ElrivioMemberInfo member, StoredColumnData column)
        {
            if (!string.IsNullOrWhiteSpace(column.PropertyEditorType))
            {
                // Only the text after the last dot is compared, so an editor from either namespace
                // with the same short name follows the same type rule. Short names not listed here
                // always pass.
                var shortName = column.PropertyEditorType.Substring(column.PropertyEditorType.LastIndexOf('.') + 1);
                var isValid = true;

                // The cases that use == need the exact type, so a derived type fails them. The
                // cases that use IsAssignableFrom accept any type that derives from or implements
                // the listed type.
                switch (shortName)
                {
                    case "DateTimeWithoutActualButtonPropertyEditor":
                    case "DatePropertyEditor":
                    case "DateTimePropertyEditor":
                        // All three date editors need exactly DateTime; any other type, for
                        // example DateTimeOffset, is reported.
                        isValid = member.UnderlyingMemberType == typeof(DateTime);
                        break;

                    case "TimeEditPropertyEditor":
                    case "DoublePropertyEditor":
                    case "JiraTimeSpanPropertyEditor":
                    case "DoubleAsJiraTimeSpanPropertyEditor":
                    case "ProgressBarPropertyEditor":
                        // These five editors all need double. A float or decimal member with, say,
                        // ProgressBarPropertyEditor is reported.
                        isValid = member.UnderlyingMemberType == typeof(double);
                        break;

                    case "IntegerPropertyEditor":
                        // Covers 16-bit and 32-bit integers, signed and unsigned. A byte member
                        // needs ElrivioBytePropertyEditor and a 64-bit one needs
                        // LongPropertyEditor.
                        isValid = member.UnderlyingMemberType == typeof(int)
                            || member.UnderlyingMemberType == typeof(uint)
                            || member.UnderlyingMemberType == typeof(ushort)
                            || member.UnderlyingMemberType == typeof(short);
                        break;

                    case "DecimalPropertyEditorWithoutCurrency":
                        isValid = member.UnderlyingMemberType == typeof(decimal);
                        break;

                    case "LongPropertyEditor":
                    case "FileSizeEditPropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(long)
                            || member.UnderlyingMemberType == typeof(ulong);
                        break;

                    case "DurationPropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(TimeSpan);
                        break;

                    case "EnumPropertyEditor":
                    case "ElrivioEnumPropertyEditor":
                        // Any enum type passes, whatever its underlying integer type.
                        isValid = member.UnderlyingMemberType.IsEnum;
                        break;

                    case "UriPropertyEditor":
                    case "XafActionPropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(string);
                        break;

                    case "PercentPropertyEditor":
                    case "FloatPropertyEditor":
                        // Both editors need float. A double member with PercentPropertyEditor is
                        // reported even though the value would fit.
                        isValid = member.UnderlyingMemberType == typeof(float);
                        break;


                    case "ImageBooleanPropertyEditor":
                    case "BooleanPropertyEditor":
                    case "NullableBooleanPropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(bool);
                        break;

                    case "TagListPropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(TagCollection);
                        break;

                    case "ElrivioImagePropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(byte[]);
                        break;

                    case "ElrivioSvgImagePropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(DevExpress.Utils.Svg.SvgImage);
                        break;

                    case "ElrivioCharPropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(char);
                        break;

                    case "ElrivioBytePropertyEditor":
                        // Accepts both signed and unsigned 8-bit integers.
                        isValid = member.UnderlyingMemberType == typeof(byte) || member.UnderlyingMemberType == typeof(sbyte);
                        break;

                    case "BusinessModelTypePropertyEditor":
                        isValid = member.UnderlyingMemberType == typeof(BusinessModelType);
                        break;

                    case "ElrivioCustomPropertiesEditor":
                        isValid = member.UnderlyingMemberType == typeof(XpoJsonObject);
                        break;

                    case "ElrivioComboBoxPropertyEditor":
                        // The remaining cases accept any type that implements or derives from the
                        // named type, so lookups on a subclass or implementing class pass.
                        isValid = typeof(IElrivioComboBoxObject).IsAssignableFrom(member.UnderlyingMemberType);
                        break;

                    case "TreeLookupPropertyEditor":
                        isValid = typeof(IHierarchySupported).IsAssignableFrom(member.UnderlyingMemberType);
                        break;

                    case "TreeChooserPropertyEditor":
                        isValid = typeof(ITreeDataSource).IsAssignableFrom(member.UnderlyingMemberType);
                        break;

                    case "PermissionPolicyUserLookupPropertyEditor":
                        isValid = typeof(PermissionPolicyUser).IsAssignableFrom(member.UnderlyingMemberType);
                        break;

                    case "ElrivioCustomPropertySchemaLookupPropertyEditor":
                        isValid = typeof(CustomPropertySchema).IsAssignableFrom(member.UnderlyingMemberType);
                        break;

                    case "ElrivioPersonLookupPropertyEditor":
                        isValid = typeof(IPerson).IsAssignableFrom(member.UnderlyingMemberType);
                        break;
                }

                if (!isValid)
                {
                    // The error carries the short name rather than the full type, so editors with
                    // the same short name in different namespaces give the same message.
                    columnResult.AddInvalidPropertyEditorType(column.PropertyName!, shortName, true);
                }
            }
        }

        #endregion Validation - Column


        #region Validation - Stored views

        /// <summary>
        /// Loads every StoredView into an array before validating, so the query finishes before any
        /// ValidateStoredView call. No skip criteria apply, unlike dashboards, templates and
        /// reports. Results follow the query order.
        /// </summary>
        public List<StoredViewValidationResult> ValidateAllStoredViews(IElrivioSession session)
        {
            var result = new List<StoredViewValidationResult>();
            var storedViews = session.Query<StoredView>().ToArray();
            foreach (var storedView in storedViews)
            {
                result.Add(ValidateStoredView(storedView));
            }

            return result;
        }

        /// <summary>
        /// Builds the stored data object once and runs each check on it in turn: target type,
        /// preview column, list editor type, data set filter, then header columns. Every failing
        /// check adds its own error, so one view can report several problems.
        /// </summary>
        public StoredViewValidationResult ValidateStoredView(StoredView storedView)
        {
            ElrivioArgumentException.ThrowIfNull(storedView, nameof(storedView));

            var data = storedView.ToStoredDataObject(true);
            var result = new StoredViewValidationResult(storedView, data);

            // Stays null unless TargetType is present and valid. The preview column and header
            // column checks below depend on it, so they are skipped for a missing or invalid
            // target type.
            ElrivioTypeInfo? typeInfo = null;
            if (storedView.TargetType == null)
            {
                result.AddNullPropertyError(nameof(storedView.TargetType));
            }
            else if (!storedView.TargetType.IsValid)
            {
                result.AddCustomMessageError($"Invalid {nameof(storedView.TargetType)} (Key: {storedView.TargetType.Key})");
            }
            else
            {
                typeInfo = storedView.TargetType.SystemTypeInfo;

                if (data.ListView != null && !string.IsNullOrWhiteSpace(data.ListView.PreviewColumnName))
                {
                    // The preview column must be a member of the target type. Here the flag passed
                    // is false, while column errors elsewhere pass true.
                    var member = typeInfo.FindMember(data.ListView.PreviewColumnName);
                    if (member == null)
                    {
                        result.AddPropertyNotFoundError(typeInfo.Type, data.ListView.PreviewColumnName, false);
                    }
                }
            }

            // The list editor check does not need the target type, so it runs even when TargetType
            // was missing or invalid.
            if (data.ListView != null)
            {
                if (string.IsNullOrWhiteSpace(data.ListView.EditorType))
                {
                    result.AddNullPropertyError(nameof(data.ListView.EditorType));
                }
                else
                {
                    if (!AvailableListEditors.Any(x => data.ListView.EditorType!.Contains(x)))
                    {
                        result.AddTypeNotFoundError(data.ListView.EditorType, nameof(data.ListView.EditorType));
                    }
                }
            }

            // The filter is checked only against a valid target type, because the criteria must
            // resolve its property names on that type.
            if (storedView.TargetType != null && storedView.TargetType.IsValid)
            {
                CriteriaValidationResult filterValidationResult = storedView.Session.ValidateCriteria(storedView.TargetType.SystemTypeInfo.Type, data.DataSet?.Filter, false);
                if (!filterValidationResult.IsValid)
                {
                    result.AddInvalidCriteriaError(nameof(data.DataSet), data.DataSet.Filter, filterValidationResult.Exception);
                }
            }

            if (data.Header != null && typeInfo != null)
            {
                // Column checks are skipped when chart or pivot settings are present, or when
                // TargetType was null or invalid.
                if (string.IsNullOrWhiteSpace(data.ListView?.ChartSettings))
                { // Hint: Cannot used this validation if the StoredView has Chart because the Columns are not used in that case
                    if (string.IsNullOrWhiteSpace(data.ListView?.PivotSettings))
                    { // Hint: Cannot used this validation if the StoredView has Pivot because the Columns are not used in that case
                      //       plus, the validation causes exceptions (e.g. when using Enums)
                        var columnResults = ValidateColumns(typeInfo!, data.Header.Columns);
                        result.SetColumnResults(columnResults);
                    }
                }
            }

            return result;
        }

        #endregion Validation - Stored views


        #region Validation - Dashboard

        /// <summary>
        /// Reads all dashboards into an array first and then validates each one not excluded by the
        /// skip criteria. Skipped dashboards add no entry, so the result can be shorter than the
        /// number of dashboards.
        /// </summary>
        public List<DashboardValidationResult> ValidateAllDashboards(IElrivioSession session, bool forceValidationOfAllDashboards = false)
        {
            var result = new List<DashboardValidationResult>();
            var dashboards = session.Query<DashboardData>().ToArray();
            for (int i = 0; i < dashboards.Length; i++)
            {
                var dashboard = dashboards[i];
                // An explicit force flag overrides the skip criteria.
                if (forceValidationOfAllDashboards || !DashbaordsToSkipInBulkValidation.Any(x => dashboard.Fit(x)))
                {
                    result.Add(ValidateDashboard(dashboard));
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the name, then the content held in the stored data object, using the dashboard's
        /// own session to resolve types and criteria.
        /// </summary>
        public DashboardValidationResult ValidateDashboard(DashboardData dashboardData)
        {
            ElrivioArgumentException.ThrowIfNull(dashboardData, nameof(dashboardData));

            var storedObject = dashboardData.ToStoredDataObject();
            var result = new DashboardValidationResult(dashboardData, storedObject);

            if (string.IsNullOrWhiteSpace(dashboardData.Name))
            {
                result.AddNullPropertyError(nameof(dashboardData.Name));
            }

            // The session is passed along so the content parser and the class info lookups work
            // against the same data layer as the dashboard.
            ValidateDashboardContent(dashboardData.ElrivioSession, result, storedObject.Content);

            return result;
        }

        /// <summary>
        /// Parses the content string into DashboardValidationContent. It first checks each data
        /// source by kind (object, SQL or XPO), then checks every dashboard item against its data
        /// source. The invalidProprties set is shared by both passes, so a property reported as
        /// missing is not reported again.
        /// </summary>
        private void ValidateDashboardContent(IElrivioSession session, DashboardValidationResult result, string contentString)
        {
            if (string.IsNullOrWhiteSpace(contentString))
            {
                result.AddNullPropertyError("Content");
            }
            else
            {
                var content = new DashboardValidationContent(session, contentString);
                HashSet<string> invalidProprties = new HashSet<string>();
                // A null or empty data source list leads to the "doesn't have DataSource" error
                // below instead of the per-source checks.
                if (content.DataSources?.Count > 0)
                {
                    foreach (var validationDataSource in content.DataSources)
                    {
                        // Object data source: the type name must be present and resolve to a type
                        // with class info. Then each calculated field must have a name and an
                        // expression, and the bracketed names in that expression are checked
                        // against the class.
                        if (validationDataSource is DashboardValidationObjectDataSource objectDataSource)
                        {
                            if (string.IsNullOrWhiteSpace(objectDataSource.OriginalType))
                            {
                                result.AddNullPropertyError("DataSource Type");
                            }
                            else if (objectDataSource.DataType == null)
                            {
                                result.AddTypeNotFoundError(objectDataSource.OriginalType, nameof(objectDataSource.DataType));
                            }
                            else
                            {
                                var classInfo = session.GetClassInfoSafely(objectDataSource.DataType);
                                if (classInfo == null)
                                {
                                    result.AddCustomMessageError($"DataType '{objectDataSource.DataType}' has no class info.");
                                }
                                else
                                {
                                    foreach (var field in validationDataSource.CalculatedFields)
                                    {
                                        if (string.IsNullOrWhiteSpace(field.Name))
                                        {
                                            result.AddCustomMessageError("Calculated field doesn't have Name. DataSource: " + validationDataSource.Name);
                                        }
                                        else if (string.IsNullOrWhiteSpace(field.Expression))
                                        {
                                            result.AddNullPropertyError($"{field?.ToString()} => {nameof(DashboardCalculatedField.Expression)}");
                                        }
                                        else
                                        {
                                            // The expression is parsed only after name and
                                            // expression are known to be present, so blank fields
                                            // never reach the parser.
                                            var criteria = CriteriaOperator.Parse(field.Expression);
                                            if (criteria == null)
                                            {
                                                result.AddInvalidCriteriaError(field.Name, field.Expression);

                                            }
                                            else
                                            {
                                                // Names are pulled from the parsed operator's text.
                                                // ValidatePropertiesFromCriteria then drops names
                                                // that are calculated fields, dashboard parameters
                                                // or already reported before looking up the rest on
                                                // the class.
                                                var members = GetPropertiesFromCriteria(criteria);
                                                ValidatePropertiesFromCriteria(result, objectDataSource, content, classInfo.ClassType, members, invalidProprties);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (validationDataSource is DashboardValidationSQLDataSource sqlDataSource)
                        {
                            // SQL data source: each table must map to a persistent class, and each
                            // column must have member info or be found through
                            // MemberInfoLookupInDescendants, searching up to 10 levels of
                            // descendants.
                            foreach (var item in sqlDataSource.Tables)
                            {
                                if (item.ClassInfo == null)
                                {
                                    result.AddCustomMessageError("Table '" + item.Name + "' doesn't have persistent type in model.");
                                }
                                else
                                {
                                    foreach (var col in item.Columns)
                                    {
                                        if (col.MemberInfo == null &&
                                            !MemberInfoLookupInDescendants(XpoCache.FindTypeInfo(item.ClassInfo.ClassType).Source, col, maxLevel: 10))


                                        {
                                            result.AddCustomMessageError($"Column '{col.Name}' not found in table '{item.Name}'.");
                                        }
                                    }
                                }
                            }

                            // Each SQL calculated field may refer only to table columns or to
                            // other calculated fields of the same source. The inner break stops at
                            // the first unknown name, so each field reports at most one error.
                            foreach (var field in validationDataSource.CalculatedFields)
                            {
                                if (string.IsNullOrWhiteSpace(field.Name))
                                {
                                    result.AddCustomMessageError("Calculated field doesn't have Name. DataSource: " + validationDataSource.Name);
                                }
                                else if (string.IsNullOrWhiteSpace(field.Expression))
                                {
                                    result.AddNullPropertyError($"{field?.ToString()} => {nameof(DashboardCalculatedField.Expression)}");
                                }
                                else
                                {
                                    var criteria = CriteriaOperator.Parse(field.Expression);
                                    if (criteria == null)
                                    {
                                        result.AddInvalidCriteriaError(field.Name, field.Expression);
                                    }
                                    else
                                    {
                                        var members = GetPropertiesFromCriteria(criteria);
                                        foreach (var item in members)
                                        {
                                            // Example: for "[Price] * [Qty]" where Columns has
                                            // Price but no column or calculated field is named
                                            // Qty, the field gets one error. Blank names extracted
                                            // from "[]" are ignored.
                                            if (!string.IsNullOrWhiteSpace(item) && !sqlDataSource.Columns.ContainsKey(item))
                                            {
                                                if (!sqlDataSource.CalculatedFields.Any(x => x.Name == item))
                                                {
                                                    result.AddCustomMessageError($"Invalid calculated fied '{field.Name}'. Expression: {field.Expression}");
                                                    break;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        else if (validationDataSource is DashboardValidationXpoDataSource xpoDataSource)
                        {
                            // XPO data source: only the entity type and the calculated field
                            // syntax are checked. Names used in these expressions are not looked
                            // up on the type.
                            if (string.IsNullOrWhiteSpace(xpoDataSource.OriginalType))
                            {
                                result.AddNullPropertyError("EntityType");
                            }
                            else if (xpoDataSource.Type == null)
                            {
                                result.AddTypeNotFoundError(xpoDataSource.OriginalType, "EntityType");
                            }
                            else
                            {
                                var classInfo = session.GetClassInfoSafely(xpoDataSource.Type);
                                if (classInfo == null)
                                {
                                    result.AddCustomMessageError($"DataType '{xpoDataSource.Type}' has no xpclass info.");
                                }
                                else
                                {
                                    foreach (var field in validationDataSource.CalculatedFields)
                                    {
                                        if (string.IsNullOrWhiteSpace(field.Name))
                                        {
                                            result.AddCustomMessageError("Calculated field doesn't have Name. DataSource: " + validationDataSource.Name);
                                        }
                                        else if (string.IsNullOrWhiteSpace(field.Expression))
                                        {
                                            result.AddNullPropertyError($"{field?.ToString()} => {nameof(DashboardCalculatedField.Expression)}");
                                        }
                                        else
                                        {
                                            var criteria = CriteriaOperator.Parse(field.Expression);
                                            if (criteria == null)
                                            {
                                                result.AddInvalidCriteriaError(field.Name, field.Expression);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other data source kind is reported as unsupported rather than
                            // silently passed.
                            result.AddCustomMessageError($"DataSource type '{validationDataSource.GetType()}' is not supported in valiation.");

                        }
                    }
                }
                else
                {
                    result.AddCustomMessageError($"Dashboard doesn't have DataSource.");
                }

                // Second pass: each dashboard item is matched to its data source by exact name.
                // How the item's data members are checked depends on the kind of that source.
                foreach (var item in content.Items)
                {
                    // Items whose data source name has no match are reported. The data source list
                    // is assumed to be non-null here.
                    var datasource = content.DataSources.FirstOrDefault(x => x.Name == item.DataSource);
                    if (datasource == null)
                    {
                        result.AddCustomMessageError("DataSource '" + item.DataSource + "' was not found");
                    }
                    else
                    {
                        // For object sources, the item's data member names go through the same
                        // lookup as calculated field names, so names already in invalidProprties
                        // are skipped.
                        var objSource = datasource as DashboardValidationObjectDataSource;
                        if (objSource != null)
                        {
                            if (objSource.DataType != null)
                            {
                                var classInfo = session.GetClassInfoSafely(objSource.DataType);
                                if (classInfo != null)
                                {
                                    ValidatePropertiesFromCriteria(result, objSource, content, classInfo.ClassType, item.DataMembers.Select(x => x.Name), invalidProprties);
                                }
                            }
                        }
                        else
                        {
                            var sqlDataSource = datasource as DashboardValidationSQLDataSource;
                            if (sqlDataSource != null)
                            {
                                // A null data member on the item is reported once per item, before
                                // its remaining members are checked.
                                if (item.HasNullDataMember)
                                {
                                    result.AddCustomMessageError($"DashboardItem has NULL DataMember.");
                                }

                                foreach (var dataMember in item.DataMembers)
                                {
                                    // Members already reported as invalid are skipped, so each one
                                    // is reported only once.
                                    if (invalidProprties.Contains(dataMember.Name))
                                    {
                                        continue;
                                    }

                                    // A data member with an expression is parsed with
                                    // XpoObjectInCriteriaProcessingHelper. Every bracketed name
                                    // must be a column or a calculated field, and only the first
                                    // bad name is reported. The continue skips the plain name
                                    // check below, and expression members are never added to the
                                    // invalid set.
                                    if (!string.IsNullOrWhiteSpace(dataMember.Expression))
                                    {
                                        var members = GetPropertiesFromCriteria(XpoObjectInCriteriaProcessingHelper.ParseCriteria(session.Session, dataMember.Expression));
                                        foreach (var mem in members)
                                        {
                                            if (!sqlDataSource.Columns.ContainsKey(mem) && !sqlDataSource.CalculatedFields.Any(x => x.Name == mem))
                                            {
                                                result.AddCustomMessageError($"Invalid DataMember '{dataMember.Name}' Expression: {dataMember.Expression}.");
                                                break;
                                            }
                                        }
                                        continue;
                                    }

                                    // A plain data member must itself be a column or calculated
                                    // field. It is added to the shared set, so other items using
                                    // the same bad name stay silent.
                                    if (!sqlDataSource.Columns.ContainsKey(dataMember.Name) && !sqlDataSource.CalculatedFields.Any(x => x.Name == dataMember.Name))
                                    {
                                        result.AddCustomMessageError("Invalid DataMember '" + dataMember.Name + "'.");
                                        invalidProprties.Add(dataMember.Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches for the column field in the type and then, recursively, in its descendants,
        /// down to maxLevel levels. The search goes on only while the type is the column's original
        /// table or maps inheritance to its parent table.
        /// </summary>
        bool MemberInfoLookupInDescendants(ITypeInfo typeInfo, SqlTableColumn column, int maxLevel)
        {
            // Kdyz je DynamicCollection base class a je z ni odvozena persistent trida, tak column je dotaz na
            // DynamicCollection. Pokud je nastaveno MapInheritance.ParentTable, tak se vlastnost vse nachazi
            // v DynamicCollection tabulce, ale kdyz neni nastaveno, tak se to delaji v dalsich  persistent 
            // tridach, proto je zde rekurze.
            bool result = false;
            // Null type info or column gives false at once, which also ends any recursion branch
            // that reaches a null descendant.
            if (typeInfo == null || column == null)
            {
                return false;
            }

            // maxLevel counts the levels still allowed. A call with 0 returns false without
            // looking, so the caller's 10 covers the starting type plus nine generations of
            // descendants.
            if (maxLevel > 0)
            {
                // The first MapInheritanceAttribute on the type, if any, decides whether the
                // search may continue on this type.
                var mapInherited = typeInfo.Attributes.FirstOrDefault(i => i is MapInheritanceAttribute) as MapInheritanceAttribute;
                // A type without MapInheritance must be the column's own table. A type with
                // MapInheritance must use ParentTable, otherwise the search stops here.
                if (mapInherited == null && typeInfo.Name != column.OriginalTable ||
                    (mapInherited != null && mapInherited.MapType != MapInheritanceType.ParentTable))
                {
                    return result;
                }

                // The column's field name must equal a member name exactly, using ordinal,
                // case-sensitive string equality.
                foreach (var member in typeInfo.Members)
                {
                    if (column.FieldName == member.Name)
                    {
                        result = true;
                        break;
                    }
                }

                if (!result)
                {
                    foreach (var descendant in typeInfo.Descendants)
                    {
                        // Depth first: each descendant is searched in full, down to the level
                        // limit, before the next one, and the loop stops at the first match.
                        result = MemberInfoLookupInDescendants(descendant, column, maxLevel - 1);
                        if (result)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves the target type through XafTypesInfo and looks up every remaining name on it.
        /// Each missing name is reported once and added to the shared set, so later items that use
        /// it are skipped. Dotted paths are passed to FindMember whole.
        /// </summary>
        void ValidatePropertiesFromCriteria(DashboardValidationResult result, DashboardValidationObjectDataSource dataSource, DashboardValidationContent content, System.Type targetType, IEnumerable<string> properties, HashSet<string> invalidPropreties)
        {
            var typeInfo = XafTypesInfo.Instance.FindTypeInfo(targetType);
            foreach (var item in properties.Where(x => !dataSource.HasCalculatedField(x) && !content.HasParameter(x, true) && !invalidPropreties.Contains(x)))
            {
                var member = typeInfo.FindMember(item);
                if (member == null)
                {
                    result.AddPropertyNotFoundError(targetType, item, true);
                    invalidPropreties.Add(item);
                }
            }
        }

        /// <summary>
        /// Collects every name between square brackets in the operator's text. For "[A] + [B.C]"
        /// the set is {A, B.C}. An opening bracket without a closing one ends the scan.
        /// </summary>
        private HashSet<string> GetPropertiesFromCriteria(CriteriaOperator op)
        {
            var result = new HashSet<string>();
            // Works on the operator's printed text, so names are collected in the form ToString
            // writes them, not as the user typed them.
            var text = op.ToString();
            var start = text.IndexOf('[');
            while (start >= 0)
            {
                // The closing bracket is searched for from the opening one, so any found position
                // is greater than start and the else branch runs only when no closing bracket
                // remains.
                var end = text.IndexOf(']', start);
                if (end > start)
                {
                    result.Add(text.Substring(start + 1, end - start - 1));
                    // The next opening bracket is searched for from the closing bracket just
                    // found, so every pair is read once, left to right.
                    start = text.IndexOf('[', end);
                }
                else
                {
                    start = -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Splits a dotted path into its parts, so "A.B.C" gives [A, B, C]. Empty or whitespace
        /// input gives an empty list.
        /// </summary>
        private static List<string> GetMembersFromProperty(string property)
        {
            var result = new List<string>();
            if (!string.IsNullOrWhiteSpace(property))
            {
                var i = property.IndexOf('.');
                var previousIndex = 0;
                if (i < 0)
                {
                    // A name with no dot is returned whole as a single-item list.
                    result.Add(property);
                }
                else
                {
                    // Trace for "A.B.C": i=1 adds "A" and sets previousIndex=2, the next dot at 3
                    // adds "B" and sets previousIndex=4, then no dot is left, so "C" is added and
                    // the loop ends.
                    while (i >= 0)
                    {
                        result.Add(property.Substring(previousIndex, i - previousIndex));
                        previousIndex = i + 1;
                        i = property.IndexOf('.', i + 1);
                        if (i < 0)
                        {
                            result.Add(property.Substring(previousIndex, property.Length - previousIndex));
                            i = -1;
                        }
                    }
                }
            }
            return result;
        }

        #endregion Validation - Dashboard


        #region Validation - Notification templates

        /// <summary>
        /// Enumerates the query directly, without copying it to an array, and validates each
        /// template not excluded by the skip criteria. Skipped templates add no entry to the
        /// result.
        /// </summary>
        public List<NotificationTemplateValidationResult> ValidateAllNotificationTemplates(IElrivioSession session, bool forceValidationOfAllTemplates = false)
        {
            var result = new List<NotificationTemplateValidationResult>();

            foreach (var notificationTemplate in session.Query<NotificationTemplate>())
            {
                if (forceValidationOfAllTemplates || !NotificationTemplatesToSkipInBulkValidation.Any(x => notificationTemplate.Fit(x)))
                {
                    var templateResult = ValidateNotificationTemplate(notificationTemplate);
                    result.Add(templateResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Collects every problem of one template into a single result: the object type and the
        /// TargetObject names in its texts, the DotLiquid errors, subscribers, and, for triggered
        /// and scheduled templates, criteria, properties and events.
        /// </summary>
        public NotificationTemplateValidationResult ValidateNotificationTemplate(NotificationTemplate notificationTemplate)
        {
            ElrivioArgumentException.ThrowIfNull(notificationTemplate, nameof(notificationTemplate));

            var result = new NotificationTemplateValidationResult(notificationTemplate);

            ElrivioTypeInfo? typeInfo = null;
            // A missing object type is an error only for templates that are not used internally.
            // Either way typeInfo stays null, which skips the TargetObject text checks and all the
            // type-specific checks below.
            if (notificationTemplate.NotificationObjectType == null)
            {
                if (!notificationTemplate.IsUsedInternally)
                {
                    result.AddNullPropertyError(nameof(notificationTemplate.NotificationObjectType));
                }
            }
            else
            {
                typeInfo = notificationTemplate.NotificationObjectType.SystemTypeInfo;

                // Seven text fields are scanned for TargetObject references, and each missing
                // property adds its own error.
                ValidateTemplateTextTargetObject(result, typeInfo, notificationTemplate.EmailBody);
                ValidateTemplateTextTargetObject(result, typeInfo, notificationTemplate.NotificationAlertBody);
                ValidateTemplateTextTargetObject(result, typeInfo, notificationTemplate.NotificationBody);
                ValidateTemplateTextTargetObject(result, typeInfo, notificationTemplate.SmsBody);
                ValidateTemplateTextTargetObject(result, typeInfo, notificationTemplate.PushBody);
                ValidateTemplateTextTargetObject(result, typeInfo, notificationTemplate.EmailSubject);
                ValidateTemplateTextTargetObject(result, typeInfo, notificationTemplate.NotificationSubject);
            }

            // The DotLiquid error strings come from the template's own properties; five fields are
            // checked here, and each non-blank error string becomes one error.
            ValidateDotLiquidTemplate(result, notificationTemplate.EmailBodyTemplateErrors, nameof(notificationTemplate.EmailBody));
            ValidateDotLiquidTemplate(result, notificationTemplate.EmailSubjectTemplateErrors, nameof(notificationTemplate.EmailSubject));
            ValidateDotLiquidTemplate(result, notificationTemplate.NotificationAlertBodyTemplateErrors, nameof(notificationTemplate.NotificationAlertBody));
            ValidateDotLiquidTemplate(result, notificationTemplate.NotificationBodyTemplateErrors, nameof(notificationTemplate.NotificationBody));
            ValidateDotLiquidTemplate(result, notificationTemplate.NotificationSubjectTemplateErrors, nameof(notificationTemplate.NotificationSubject));

            // Subscribers
            var subscribersString = notificationTemplate.Subscribers;
            // The subscriber list is split on ';' with empty entries dropped. "a;;b" gives [a, b].
            var subscribers = subscribersString?.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToArray();
            if (subscribers != null)
            {
                // Entries are compared as strings with ObjectId. Except also removes duplicates,
                // so an unknown subscriber listed twice is reported once.
                var availableSubscribers = notificationTemplate.AvailableSubscribers.Select(x => x.ObjectId);
                var notFoundSubscribers = subscribers.Except(availableSubscribers);
                foreach (var subscriber in notFoundSubscribers)
                {
                    result.AddCustomMessageError($"Subscriber '{subscriber}' was not found!");
                }
            }


            // TriggeredNotificationTemplate
            if (notificationTemplate is TriggeredNotificationTemplate triggeredTemplate && typeInfo != null)
            {
                // The trigger criteria must resolve against the notification object type; the
                // stored criteria text is reported as the template's Criteria.
                CriteriaValidationResult validationResult = triggeredTemplate.Session.ValidateCriteria(typeInfo.Type, triggeredTemplate.Criteria, false);
                if (!validationResult.IsValid)
                {
                    result.AddInvalidCriteriaError(nameof(triggeredTemplate.Criteria), validationResult.CriteriaString, validationResult.Exception);
                }

                var propertiesString = triggeredTemplate.Properties;
                // Properties use the same semicolon split with empty entries dropped; each name
                // that is not in AvailableProperties is reported as a missing property of the
                // object type.
                var properties = propertiesString?.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToArray();
                if (properties != null)
                {
                    var availableProperties = triggeredTemplate.AvailableProperties.Select(x => x.ObjectId);
                    var notFoundProperties = properties.Except(availableProperties);
                    foreach (var property in notFoundProperties)
                    {
                        result.AddPropertyNotFoundError(typeInfo.Type, property, true);
                    }
                }


                var eventsString = triggeredTemplate.NotificationEvents;
                // Events are compared by ObjectId with AvailableNotificationEvents in the same
                // way, and each unknown event is reported once.
                var events = eventsString?.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToArray();
                if (events != null)
                {
                    var availableEvents = triggeredTemplate.AvailableNotificationEvents.Select(x => x.ObjectId);
                    var notFoundEvents = events.Except(availableEvents);
                    foreach (var notificationEvent in notFoundEvents)
                    {
                        result.AddCustomMessageError($"Notification event '{notificationEvent}' was not found in the AvailableEvents collection!");
                    }
                }
            }

            // ScheduledNotificationTemplate
            if (notificationTemplate is ScheduledNotificationTemplate scheduledTemplate && typeInfo != null)
            {
                // Scheduled templates get only the criteria check; they have no property or event
                // lists here.
                CriteriaValidationResult validationResult = scheduledTemplate.Session.ValidateCriteria(typeInfo.Type, scheduledTemplate.Criteria, false);
                if (!validationResult.IsValid)
                {
                    result.AddInvalidCriteriaError(nameof(scheduledTemplate.Criteria), validationResult.CriteriaString, validationResult.Exception);
                }
            }

            return result;
        }

        private void ValidateDotLiquidTemplate(NotificationTemplateValidationResult result, string templateErrors, string propertyName)
        {
            // A blank error string means the template parsed without problems, so nothing is
            // added.
            if (!string.IsNullOrWhiteSpace(templateErrors))
            {
                result.AddCustomMessageError($"{propertyName} has erros in the dot liquid template. Errors: {templateErrors}");
            }
        }

        /// <summary>
        /// Finds every "TargetObject." reference in the text and turns the snake_case name after it
        /// into PascalCase before looking it up. For example, "TargetObject.due_date" looks up
        /// DueDate.
        /// </summary>
        private void ValidateTemplateTextTargetObject(NotificationTemplateValidationResult result, ElrivioTypeInfo typeInfo, string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                var prefix = "TargetObject.";
                var i = text.IndexOf(prefix);
                while (i >= 0)
                {
                    var sb = new StringBuilder();
                    var max = text.Length;
                    // capital starts true, so the first letter after the prefix is uppercased, and
                    // it is set again after each underscore. Underscores themselves are not
                    // copied.
                    var capital = true;
                    for (int j = i + prefix.Length; j < max; j++)
                    {
                        var textChar = text[j];
                        if (textChar == '_')
                        {
                            capital = true;
                        }
                        else if (textChar >= 'a' && textChar <= 'z')
                        {
                            if (capital)
                            {
                                sb.Append(Char.ToUpper(textChar));
                                capital = false;
                            }
                            else
                            {
                                sb.Append(textChar);
                            }
                        }
                        else if (textChar >= 'A' && textChar <= 'Z')
                        {
                            capital = false;
                            sb.Append(textChar);
                        }
                        else
                        {
                            // The first character that is not a letter or an underscore ends the
                            // name. Setting max stops the loop.
                            max = j;
                        }
                    }

                    // A digit or any other character ends the name, so "TargetObject.item2" looks
                    // up Item. A prefix followed directly by such a character gives an empty name,
                    // which is not looked up.
                    var prop = sb.ToString();
                    if (!string.IsNullOrWhiteSpace(prop))
                    {
                        var member = typeInfo.FindMember(prop);
                        if (member == null)
                        {
                            // The error shows the converted name with the prefix, so
                            // "TargetObject.due_date" is reported as "TargetObject.DueDate".
                            result.AddPropertyNotFoundError(typeInfo.Type, $"{prefix}{prop}", true);
                        }
                    }

                    // The next search starts after the name just read, so the same reference is
                    // not found again.
                    i = text.IndexOf(prefix, i + prefix.Length + sb.Length);
                }
            }
        }

        #endregion Validation - Notification templates


        #region Validation - XtraReports

        /// <summary>
        /// Reads all reports into an array first, then validates every report that no skip
        /// criterion fits, or all of them when forced.
        /// </summary>
        public List<ReportValidationResult> ValidateAllReports(IElrivioSession session, bool forceValidationOfAllReports = false)
        {
            var result = new List<ReportValidationResult>();
            var reports = session.Query<BaseReport>().ToArray();
            for (int i = 0; i < reports.Length; i++)
            {
                var report = reports[i];
                if (forceValidationOfAllReports || !ReportsToSkipInBulkValidation.Any(x => report.Fit(x)))
                {
                    ReportValidationResult reportResult = ValidateReport(report);
                    result.Add(reportResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the criteria object type and criteria first, then loads the report layout and
        /// runs each layout check in turn; every error is added to the same result.
        /// </summary>
        public ReportValidationResult ValidateReport(BaseReport report)
        {
            var result = new ReportValidationResult(report);

            var type = report.CriteriaObjectType;

            // An in-place report, or any report with a criteria, must have a criteria object type.
            if (report.IsInplaceReport || !string.IsNullOrWhiteSpace(report.Criteria))
            {
                if (type == null)
                {
                    result.AddNullPropertyError(nameof(report.CriteriaObjectType));
                }
            }

            // The criteria is checked only when both the text and the object type are present,
            // because the names must resolve on that type.
            if (!string.IsNullOrWhiteSpace(report.Criteria) && type != null)
            {
                CriteriaValidationResult validationResult = report.Session.ValidateCriteria(type, report.Criteria, false);
                if (!validationResult.IsValid)
                {
                    result.AddInvalidCriteriaError(nameof(report.Criteria), report.Criteria, validationResult.Exception);
                }
            }

            // Loading or checking the layout may throw. Any such error is recorded on the result
            // and the result is still returned.
            try
            {
                // The loaded report is disposed when the checks end, whether they finish or throw.
                using (var xtraReport = ElrivioReportDataProvider.LoadReport(report))
                {
                    var session = report.Session;
                    // Each mapping helper call adds its own errors to the result. An exception
                    // from any call skips the calls after it and is reported once by the catch
                    // below.
                    var reportMapping = new XtraReportMappingHelper(xtraReport);

                    // scripts
                    reportMapping.ValidateScripts(result);

                    // detail report bands with nested report > data source components and parameters
                    reportMapping.ValidateDataSources(session, result);

                    // band containers and detail report bands > all filter strings
                    reportMapping.ValidateDataContainers(result);

                    // data bindings
                    reportMapping.ValidateBindings(result);

                    // expressions
                    reportMapping.ValidateExpressions(session, result);

                    // calculated fields
                    reportMapping.ValidateCalculatedFields(session, result);
                }
            }
            catch (Exception ex)
            {
                result.AddCustomMessageError("Error while validating XtraReport.", true, ex);
            }

            return result;
        }

        #endregion Validation - XtraReports


        #region Validation - Application Model

        /// <summary>
        /// Goes through appearance rules for each class in BOModel, then every list view in the
        /// model, and collects one result for each rule and each view.
        /// </summary>
        public ModelApplicationValidationResult ValidateApplicationModel(IElrivioSession session, IModelApplication modelApplication)
        {
            var result = new ModelApplicationValidationResult(modelApplication);

            // Conditional appearance
            foreach (IModelClass modelClass in modelApplication.BOModel)
            {
                // Classes whose model node lacks the conditional appearance extension have no
                // rules to check and are skipped.
                if (modelClass is DevExpress.ExpressApp.ConditionalAppearance.IModelConditionalAppearance mca)
                {
                    foreach (DevExpress.ExpressApp.ConditionalAppearance.IModelAppearanceRule rule in mca.AppearanceRules)
                    {
                        ModelAppearanceRuleValidationResult ruleResult = ValidateAppearanceRule(session, modelClass, rule);
                        result.AddAppearanceResult(ruleResult);
                    }
                }
            }

            // ListViews
            foreach (IModelListView modelView in modelApplication.Views.OfType<IModelListView>())
            {
                ModelViewValidationResult viewResult = ValidateModelView(session, modelView);
                result.AddViewResult(viewResult);
            }

            return result;
        }

        /// <summary>
        /// Checks one appearance rule: TargetItems must be set, the criteria must resolve on the
        /// class, and a named Method must exist on the class type.
        /// </summary>
        public ModelAppearanceRuleValidationResult ValidateAppearanceRule(IElrivioSession session, IModelClass modelClass, DevExpress.ExpressApp.ConditionalAppearance.IModelAppearanceRule rule)
        {
            var result = new ModelAppearanceRuleValidationResult(modelClass, rule);

            if (string.IsNullOrWhiteSpace(rule.TargetItems))
            {
                result.AddNullPropertyError(nameof(rule.TargetItems));
            }

            var criteriaResult = session.Session.ValidateCriteria(modelClass.TypeInfo.Type, rule.Criteria, false);
            if (!criteriaResult.IsValid)
            {
                result.AddInvalidCriteriaError(nameof(rule.Criteria), rule.Criteria, criteriaResult.Exception);
            }

            if (!string.IsNullOrWhiteSpace(rule.Method))
            {
                // Only instance methods are searched, public or not, so a static method with that
                // name is reported as not found.
                var method = modelClass.TypeInfo.Type.GetMethod(rule.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                {
                    result.AddCustomMessageError($"Method was not found. Method name: {rule.Method}");
                }
            }

            return result;
        }

        /// <summary>
        /// Validates the list view's Criteria and then its Filter against the model class type;
        /// each failing one adds its own error.
        /// </summary>
        public ModelViewValidationResult ValidateModelView(IElrivioSession session, IModelListView modelView)
        {
            var result = new ModelViewValidationResult(modelView);

            CriteriaValidationResult criteriaResult = session.Session.ValidateCriteria(modelView.ModelClass.TypeInfo.Type, modelView.Criteria, false);
            if (!criteriaResult.IsValid)
            {
                result.AddInvalidCriteriaError(nameof(modelView.Criteria), criteriaResult.CriteriaString, criteriaResult.Exception);
            }

            criteriaResult = session.Session.ValidateCriteria(modelView.ModelClass.TypeInfo.Type, modelView.Filter, false);
            if (!criteriaResult.IsValid)
            {
                result.AddInvalidCriteriaError(nameof(modelView.Filter), criteriaResult.CriteriaString, criteriaResult.Exception);
            }

            return result;
        }
        #endregion Validation - Application Model


        #region Validation - Database

        /// <summary>
        /// Runs the Save validation rules and any extended code validation on every stored object
        /// of every persistent, non-abstract class. It returns null when nothing fails, otherwise
        /// the first four reports.
        /// </summary>
        public string? ValidateAllObjectsInDatabase(IUnitOfWorkFactory unitOfWorkFactory)
        {
            string? result = null;
            // Assigned from the first object and then only checked for null; it is not used to
            // validate anything.
            IObjectSpace? objectSpace = null;
            // One unit of work serves the whole run, so every loaded object stays in it until the
            // run ends.
            using (var uow = unitOfWorkFactory.CreateUnitOfWork())
            {
                var errors = new List<string>();
                // All persistent, non-abstract classes except XPObjectType are visited, in
                // dictionary order.
                var classInfos = uow.Dictionary.Classes
                    .OfType<XPClassInfo>()
                    .Where(i => i.IsPersistent && !i.IsAbstract && i.ClassType != typeof(XPObjectType))
                    .ToArray();
                foreach (var classInfo in classInfos)
                {
                    // Objects are loaded in full, with no criteria, sorting or limit, so memory
                    // use grows with the size of the table.
                    var objects = uow.GetObjects(classInfo, null, null, 0, 0, false, true).Cast<PersistentBase>();
                    foreach (PersistentBase obj in objects)
                    {
                        // Any object not derived from ElrivioBaseObject aborts the whole run rather
                        // than being skipped.
                        if (!(obj is ElrivioBaseObject))
                        {
                            throw new InvalidOperationException($"Validitu dat je možné testovat pouze na objektech, které dědí z třídy {typeof(ElrivioBaseObject).FullName}.");
                        }

                        // The object space is looked up once, from the first object, and reused
                        // for every later object.
                        if (objectSpace == null)
                        {
                            objectSpace = XPObjectSpace.FindObjectSpaceByObject(obj);
                            if (objectSpace == null)
                            {
                                throw new InvalidOperationException($"Nepodařilo se získat ObjectSpace ve kterém byl objekt pro testování založen.");
                            }
                        }

                        try
                        {
                            // Applies the rules of the Save context to this one object. A failing
                            // rule throws ValidationException, which is caught below.
                            uow.ValidateTargetObjects(new[] { obj }, nameof(XPObject.Save), true, true, true);

                            // Extended code validation runs only when the Save rules did not
                            // throw, since an exception skips straight to the catch.
                            if (obj is ICodeExtendedValidation extendedCodeObject)
                            {
                                extendedCodeObject.ExecuteCodeExtendedValidation();
                            }
                        }
                        catch (DevExpress.Persistent.Validation.ValidationException ex)
                        {
                            // Only results in the Invalid state are reported. An exception with
                            // none of them adds nothing for the object.
                            var results = ex.Result.Results.Where(i => i.State == DevExpress.Persistent.Validation.ValidationState.Invalid).ToArray();
                            if (results.Length > 0)
                            {
                                var objectId = obj.ClassInfo.GetId(obj)!.ToString();
                                var sb = new StringBuilder();
                                // Each entry is the type name, key and ToString of the object,
                                // followed by one tab-indented line per failing rule with its
                                // context.
                                sb.AppendLine($"{obj.GetType().Name}; Id=[{objectId}]; Name=[{obj.ToString()}]");
                                foreach (var err in results)
                                {
                                    sb.AppendLine($"\t{err.RuleName}; Context=[{err.ContextId}];");
                                }

                                errors.Add(sb.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only exceptions that implement IResponsibleActorException are kept
                            // as errors; any other exception is rethrown and ends the run without
                            // a report.
                            if (ex is IResponsibleActorException responsibleActorException)
                            { // Validace se provadi pres save v UoW, tedy je naprosto legitimni, kdy obslouzene objekty vyhodi
                              // customizovanou vyjimku ResponsibleActorException. Typickym prikladem muze byt nesplneni
                              // referencni vazby pri pokusu o smazani objektu. Jelikoz validace neni o ukladani a nepreda se pri
                              // ni konkretni akce, napr. Delete, tak mame prostor, kdy o projeveni teto chyby rozhodne vlastni
                              // ResponsibleActor.
                                var objectId = obj.ClassInfo.GetId(obj)!.ToString();
                                var name = obj.ToString();
                                var type = obj.GetType().Name;
                                var message = responsibleActorException.Message;
                                var sb = new StringBuilder();
                                sb.AppendLine($"{type}; Id[{objectId}]; Name[{name}]");
                                sb.AppendLine($"Message: {message}");
                                errors.Add(sb.ToString());
                            }
                            else throw;
                        }
                    }
                }

                if (errors.Count > 0)
                {
                    int maxExceptionCount = 4;
                    // The returned text holds the first four entries. For example, with 10 errors
                    // it holds four entries and then the path of a file that lists all 10.
                    result = string.Join(Environment.NewLine, errors.Take(maxExceptionCount));
                    // With more than four errors, the full list is written to a temporary file and
                    // its path is appended to the returned text.
                    if (errors.Count > maxExceptionCount)
                    {
                        // GetTempFileName creates a new file on every call, and that file is not
                        // deleted here.
                        var path = Path.GetTempFileName();
                        File.WriteAllLines(path, errors);
                        result += $"{Environment.NewLine}Kompletní seznam chyb obsahuje {errors.Count} záznamů a je k dispozici v souboru: {path}.";
                    }
                }
            }

            return result;
        }

        #endregion Validation - Database


        #region Validation - Persistent aliases

        /// <summary>
        /// Chooses persistent, non-abstract classes that are not XPO service classes and whose
        /// namespace starts with a fixed prefix.
        /// </summary>
        private IEnumerable<XPClassInfo> GetClassesForAliasTesting(IElrivioSession session)
        {
            return session.Dictionary.Classes.OfType<XPClassInfo>()
                .Where(i => i.IsPersistent && !i.IsAbstract
                    && !(i is DevExpress.Xpo.Helpers.IXPOServiceClass)
                    && i.ClassType.Namespace.StartsWith("VELTETOR."));
        }

        /// <summary>
        /// Keeps aliased members only, leaving out those typed as XPO service classes, those marked
        /// PersistentAliasEvaluationVary, constant aliases and interface-typed members.
        /// </summary>
        private IEnumerable<XPMemberInfo> GetMembersForAliasTesting(XPClassInfo classInfo)
        {
            return classInfo.Members.OfType<XPMemberInfo>()
                .Where(i => i.IsAliased
                    && !typeof(DevExpress.Xpo.Helpers.IXPOServiceClass).IsAssignableFrom(i.MemberType) &&
                    !i.HasAttribute(typeof(PersistentAliasEvaluationVaryAttribute)) &&
                    !(i.ToElrivioMemberInfo(true).XpoProperty?.MemberType == ElrivioMemberType.Constant) && 
                    !i.MemberType.IsInterface)
                .Select(i=>(XPMemberInfo)i);
        }

        /// <summary>
        /// Compares each aliased member's in-memory evaluation with the value the database computes
        /// for the same object. It returns null when every pair matches, otherwise a report of the
        /// first difference or of the failure.
        /// </summary>
        public string? ValidatePersistentAliasesComparingClientAndDatabaseEvaluation(IUnitOfWorkFactory unitOfWorkFactory, string className = null)
        {
            // These three values are updated as the loops move on, so the generic catch can say
            // which class, object and member was being checked when it failed.
            XPClassInfo classIfoBeingValidated = null;
            XPMemberInfo memberInfoBeingValidated = null;
            VELTETOR.Enterprise.General.Trace.Log.DebugInfo(this.GetType(), $"ValidatePersistentAliasesComparingClientAndDatabaseEvaluation class={className}");
            string objectKey = null;
            try
            {
                //get classes for testing
                XPClassInfo[] classesForTest = null;
                // The class list is built in a short-lived unit of work of its own, separate from
                // the ones used for testing.
                using (var uow = unitOfWorkFactory.CreateUnitOfWork())
                {
                    classesForTest = GetClassesForAliasTesting(uow).ToArray();
                    if (!string.IsNullOrWhiteSpace(className))
                    { // for debug purpose
                        // The filter compares the simple class name exactly, so one class can be
                        // checked on its own.
                        classesForTest = classesForTest.Where(i => i.ClassType.Name == className).ToArray();
                    }
                }

                //test
                foreach (var classInfo in classesForTest)
                {
                    VELTETOR.Enterprise.General.Trace.Log.DebugInfo(this.GetType(), $"\nClass - {classInfo.ClassType.Name}");
                    using (var uow = unitOfWorkFactory.CreateUnitOfWork())
                    {
                        classIfoBeingValidated = classInfo; // remember for error handling
                        var membersForTest = GetMembersForAliasTesting(classInfo).ToArray();
                        // Each class gets its own unit of work, so loaded objects are not kept
                        // across classes.
                        foreach (var obj in new XPCollection(uow.Session, classInfo.ClassType))
                        {
                            // Stores the object's ToString text, not its key, for the generic
                            // error report.
                            objectKey = obj?.ToString();// remember for error handling
                            foreach (var member in membersForTest)
                            {
                                try
                                {
                                    memberInfoBeingValidated = member; // remember for error handling
                                    VELTETOR.Enterprise.General.Trace.Log.DebugInfo(this.GetType(), $"\nMember - {member.Name}");

                                    if (obj != null)
                                    {
                                        var id = uow.Session.GetKeyValue(obj);
                                        var idString = id.ToString();

                                        object propertyValueFromDatabase = null;
                                        // The alias is read back through a one-row view filtered
                                        // by the object's key, so the database evaluates the
                                        // expression itself.
                                        using (var xpview = new ElrivioXPView(uow, classInfo))
                                        {
                                            // The view has exactly one criterion, key equal to id,
                                            // so it returns at most this object's row.
                                            xpview.Criteria = new BinaryOperator(classInfo.KeyProperty.Name, id);
                                            // The alias is added under the column name "property",
                                            // which is the name used to read the value back below.
                                            xpview.AddProperty("property", member.Name);
                                            // With no row, the database value stays null and is
                                            // compared as null.
                                            if (xpview.Count > 0)
                                            {
                                                VELTETOR.Enterprise.General.Trace.Log.DebugInfo(this.GetType(), xpview.GetSelectStatement(uow), LogLevel.Information);

                                                propertyValueFromDatabase = xpview[0]["property"];
                                            }
                                        }

                                        // GetValue evaluates the alias in memory on the loaded
                                        // object, which is the value compared against the database
                                        // result.
                                        var propertyValueFromObject = member.GetValue(obj);

                                        #region Normalization
                                        // An enum value is cast to the numeric type the database
                                        // returned, so object.Equals compares like boxed types.
                                        // For example, an enum value 3 against a database int 3
                                        // becomes int 3 and matches. Other numeric types are left
                                        // unchanged.
                                        if (propertyValueFromObject != null && member.MemberType.IsEnum)
                                        { // native type conversion...
                                            if (propertyValueFromDatabase is int)
                                            {
                                                propertyValueFromObject = (int)propertyValueFromObject;
                                            }
                                            else if (propertyValueFromDatabase is uint)
                                            {
                                                propertyValueFromObject = (uint)propertyValueFromObject;
                                            }
                                            else if (propertyValueFromDatabase is byte)
                                            {
                                                propertyValueFromObject = (byte)propertyValueFromObject;
                                            }
                                            else if (propertyValueFromDatabase is sbyte)
                                            {
                                                propertyValueFromObject = (sbyte)propertyValueFromObject;
                                            }
                                            else if (propertyValueFromDatabase is short)
                                            {
                                                propertyValueFromObject = (short)propertyValueFromObject;
                                            }
                                            else if (propertyValueFromDatabase is ushort)
                                            {
                                                propertyValueFromObject = (ushort)propertyValueFromObject;
                                            }
                                        }
                                        else if (member.MemberType == typeof(TimeSpan) || member.MemberType == typeof(TimeSpan?))
                                        { // SQl Server supports max seconds precission but TimeSpan has milliseconds precission
                                            // A TimeSpan becomes whole seconds as a double, for
                                            // example 90.7 seconds becomes 90.0. The pair then
                                            // goes through the numeric tolerance check, because
                                            // double counts as a number.
                                            if (propertyValueFromObject is TimeSpan)
                                            {
                                                propertyValueFromObject = Math.Floor(((TimeSpan)propertyValueFromObject).TotalSeconds);

                                            }
                                        }
                                        else if (member.MemberType == typeof(DateTime?) || member.MemberType == typeof(DateTime))
                                        {
                                            bool isUtcDateTimeConverter = false;
                                            // The converter is found only when the alias
                                            // expression is exactly the name of a persistent
                                            // property; any longer expression leaves
                                            // isUtcDateTimeConverter false.
                                            var attr = (PersistentAliasAttribute)member.GetAttributeInfo(typeof(PersistentAliasAttribute));
                                            var aliasMember = classInfo.PersistentProperties.Cast<XPMemberInfo>().FirstOrDefault(i => i.Name == attr.AliasExpression);
                                            if (aliasMember != null)
                                            {
                                                var converterAttr = (ValueConverterAttribute)aliasMember.FindAttributeInfo(typeof(ValueConverterAttribute));
                                                isUtcDateTimeConverter = converterAttr != null && converterAttr.ConverterType == typeof(GeneralDateTimeConverter);
                                            }

                                            // Without the UTC converter, the in-memory DateTime is
                                            // shifted by the local UTC offset before comparing. At
                                            // UTC+2, 12:00 local becomes 10:00.
                                            if (!isUtcDateTimeConverter)
                                            { // u UTC konvertoru se nesmi nic odchylovat 
                                                // Reads as plain DateTime, or a non-null nullable
                                                // DateTime, so a null nullable value is never
                                                // unboxed.
                                                if (member.MemberType == typeof(DateTime) || 
                                                    member.MemberType == typeof(DateTime?) && propertyValueFromObject != null)
                                                {
                                                    var dt = member.MemberType == typeof(DateTime) ?
                                                        (DateTime)propertyValueFromObject : ((DateTime?)propertyValueFromObject).Value;
                                                    var utcOffset = TimeZoneInfo.Local.GetUtcOffset(dt);
                                                    propertyValueFromObject = dt.Subtract(utcOffset);
                                                }
                                            }
                                        }

                                        // Both sides are floored to whole seconds, so a difference
                                        // below one second never counts as a mismatch.
                                        if (member.MemberType == typeof(DateTime) || member.MemberType == typeof(DateTime?))
                                        {
                                            if (propertyValueFromDatabase is DateTime)
                                            {
                                                var dtDatabaseRaw = (DateTime)propertyValueFromDatabase;

                                                if (propertyValueFromObject is DateTime)
                                                {
                                                    var dtObjectRaw = (DateTime)propertyValueFromObject;

                                                    // The in-memory value is floored only when both
                                                    // sides are DateTime; otherwise both values are
                                                    // compared unchanged.
                                                    propertyValueFromObject = DateTimeUtils.FloorToSecond(dtObjectRaw);

                                                    // An in-memory UTC value against an Unspecified
                                                    // database value converts the database side with
                                                    // ToUniversalTime, so both sides are compared in the
                                                    // same kind.
                                                    if (dtObjectRaw.Kind == DateTimeKind.Utc && dtDatabaseRaw.Kind == DateTimeKind.Unspecified)
                                                    {
                                                        propertyValueFromDatabase = DateTimeUtils.FloorToSecond(dtDatabaseRaw).ToUniversalTime();
                                                    }
                                                    else
                                                    {
                                                        propertyValueFromDatabase = DateTimeUtils.FloorToSecond(dtDatabaseRaw);
                                                    }
                                                }
                                            }
                                        }
                                        #endregion

                                        // This can be improved for constants in the future (don't generate SQL in case where we are sure that fields and constants are not included in the expression)
                                        bool isConstAlias = member.ToElrivioMemberInfo(true).XpoProperty?.MemberType == ElrivioMemberType.Constant;

                                        // A constant alias whose database read is null and whose
                                        // in-memory value equals the type default is treated as
                                        // matching, so a default value is not reported as a
                                        // difference.
                                        if (isConstAlias && propertyValueFromDatabase == null && object.Equals(propertyValueFromObject, TypeUtils.GetDefaultValue(member.MemberType)) && !(propertyValueFromObject is IGuidIdentifiedObject))
                                        {
                                            propertyValueFromDatabase = propertyValueFromObject;
                                        }

                                        // A reference is compared by its key value, because the
                                        // database view returns the key rather than the object. A
                                        // null reference forces the database side to null as well.
                                        if (typeof(ElrivioBaseObject).IsAssignableFrom(member.MemberType))
                                        { // Referenced persistent object in defined as the string representation of the Key value.
                                            // Only references with ReferenceType set are changed.
                                            // The in-memory object is replaced by its key value so
                                            // it can be compared with the key the view returns.
                                            if (member.ReferenceType != null)
                                            {
                                                if (propertyValueFromObject == null)
                                                {
                                                    propertyValueFromDatabase = null;
                                                }
                                                else
                                                {
                                                    propertyValueFromObject = member.ReferenceType.KeyProperty.GetValue(propertyValueFromObject);
                                                }
                                            }
                                        }

                                        // The report is built for every member but returned only
                                        // on a mismatch. It lists class, table, object, key, alias
                                        // name and both values after normalization.
                                        StringBuilder sb = new StringBuilder();
                                        string ind = "    ";
                                        sb.AppendLine("Rozdílné vyhodnocení výrazu (persistent-alias) v paměti a v databázi.");
                                        sb.AppendLine(ind + "Třída: " + classInfo.ClassType.Name);
                                        sb.AppendLine(ind + "Tabulka (v DB): " + classInfo.TableName);
                                        sb.AppendLine(ind + "Objekt (ToString): " + obj.ToString());
                                        sb.AppendLine(ind + "Objekt (Key): " + uow.Session.GetKeyValue(obj));
                                        sb.AppendLine(ind + "Vlastnost (alias): " + member.Name);
                                        sb.AppendLine(ind + "Výsledek (in-memory): " + propertyValueFromObject);
                                        sb.AppendLine(ind + "Výsledek (DB): " + propertyValueFromDatabase);
                                        var objectKeyForDebugMessage = uow.Session.GetKeyValue(obj).ToString();
                                        VELTETOR.Enterprise.General.Trace.Log.DebugInfo(this.GetType(), $"ObjectKey= {objectKeyForDebugMessage} : {propertyValueFromObject} -> {propertyValueFromDatabase}");

                                        // The tolerance path is used when either side is a double,
                                        // float, decimal or long; all other values are compared
                                        // with object.Equals below.
                                        if (IsNumber(propertyValueFromObject) || IsNumber(propertyValueFromDatabase))
                                        {
                                            // The default tolerance is 5 with scale 1, which is
                                            // 0.5. Aliases that call Now() or UtcNow() widen it to
                                            // 1.
                                            var decimalTolerance = new decimal(5, 0, 0, false, 1);

                                            //presnost pro now a utc now, protoze databaze se casto v UTC neshoduje cas od casu je to omyl v milisekundach
                                            ElrivioMemberInfo elrivioMemberInfo = member.ToElrivioMemberInfo(false);
                                            // The in-memory member info is fetched again here only
                                            // to read its alias expression text for the Now check.
                                            if (elrivioMemberInfo != null && !String.IsNullOrWhiteSpace(elrivioMemberInfo.PersistentAliasExpression))
                                            {
                                                if (
                                                    elrivioMemberInfo.PersistentAliasExpression.Contains("Now()", StringComparison.InvariantCultureIgnoreCase)
                                                    || elrivioMemberInfo.PersistentAliasExpression.Contains("UtcNow()", StringComparison.InvariantCultureIgnoreCase)
                                                   )
                                                {
                                                    // Example: with the default 0.5, decimals 10.3 and
                                                    // 10.7 differ by 0.4 and match, while 10.2 and 10.8
                                                    // differ by 0.6 and do not. With a Now-based alias,
                                                    // the limit becomes 1.
                                                    decimalTolerance = 1M;
                                                }
                                            }

                                            // The same tolerance, 0.5 or 1.0, is used as a double
                                            // for the double and float branches of CompareNumbers.
                                            var doubleTolerance = Convert.ToDouble(decimalTolerance);
                                            sb.AppendLine(ind + $"Maximalni povolena odchylka cisel: {decimalTolerance}");
                                            // The first mismatch ends the whole run and returns
                                            // its report, so later classes and members are not
                                            // checked.
                                            if (!CompareNumbers(propertyValueFromObject, propertyValueFromDatabase, decimalTolerance, doubleTolerance))
                                            {
                                                return sb.ToString();
                                            }
                                        }
                                        else if (!object.Equals(propertyValueFromObject, propertyValueFromDatabase))
                                        {
                                            return sb.ToString();
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Any failure while checking one member is wrapped with its
                                    // class and member. The outer handler turns it into the
                                    // returned text instead of letting it propagate.
                                    throw new PersistentAliasValidationException(ex.Message, ex)
                                    {
                                        ValidatedType = classInfo,
                                        ValidatedMembers = new[] { member }
                                    };
                                }
                            }
                        }
                    }
                }
            }
            catch (PersistentAliasValidationException paex)
            {
                // The report names the class and member taken from the wrapped exception and gives
                // the inner message as the reason.
                var sb = new StringBuilder();
                sb.AppendLine($"PersistentAlias validation failed on class {paex.ValidatedType.FullName}:");
                sb.AppendLine($"Validated properties: {string.Join(", ", paex.ValidatedMembers.Select(i => i.Name).ToArray())}");
                sb.AppendLine($"Reason: {paex.Message}");
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // The extra location block is added only when a class had already been reached;
                // failures while building the class list report just the message.
                var sb = new StringBuilder();
                sb.AppendLine("Unknown property alias validation error: ");
                if (classIfoBeingValidated != null)
                {
                    sb.AppendLine();
                    sb.AppendLine("Additional info");
                    sb.AppendLine();
                    sb.AppendLine($"Last XPClassInfo: {classIfoBeingValidated.ClassType.FullName}");
                    sb.AppendLine($"Last object: {objectKey}");
                    var memberName = memberInfoBeingValidated?.Name;
                    sb.AppendLine($"Last MemberInfo: {memberName}");
                    sb.AppendLine();
                }

                sb.AppendLine(ex.Message);
                return sb.ToString();
            }

            // Reached only when every member of every object matched, so null means no difference
            // was found.
            return null;
        }

        /// <summary>
        /// int is not listed here, so int pairs go through object.Equals instead of CompareNumbers.
        /// </summary>
        private bool IsNumber(object obj)
        {
            // Boxing a nullable gives either null or the plain value, so the nullable tests match
            // the same values as the plain ones, and null gives false.
            return obj is double || obj is double? ||
                obj is float || obj is float? ||
                obj is decimal || obj is decimal? ||
                obj is long || obj is long?;
        }

        /// <summary>
        /// Null matches only null. The type of the first value decides the comparison. int and long
        /// must be equal exactly, while double, float and decimal may differ by up to the
        /// tolerance.
        /// </summary>
        private bool CompareNumbers(object numberOne, object numberTwo, decimal decimalTolerance, double doubleTolerance)
        {
            // Example for doubles: 1.2 and 1.6 with a tolerance of 0.5 differ by 0.4, which
            // passes; 1.2 and 1.8 differ by 0.6, which fails.
            if (numberOne == null || numberTwo == null)
            {
                return numberOne == numberTwo;
            }

            // Both values must have the same numeric type. If the second value is of another type,
            // the as-cast gives null and reading .Value throws.
            if (numberOne is int || numberOne is int?)
            {
                var one = numberOne as int?;
                var two = numberTwo as int?;
                return one.Value == two.Value;
            }

            if (numberOne is double || numberOne is double?)
            {
                var one = numberOne as double?;
                var two = numberTwo as double?;
                var result = Math.Abs(one.Value - two.Value);
                return result <= doubleTolerance;
            }

            if (numberOne is float || numberOne is float?)
            {
                var one = numberOne as float?;
                var two = numberTwo as float?;
                // The float difference is widened to double before it is compared with the double
                // tolerance.
                var result = Math.Abs(one.Value - two.Value);
                return result <= doubleTolerance;
            }
            
            if (numberOne is decimal || numberOne is decimal?)
            {
                var one = numberOne as decimal?;
                var two = numberTwo as decimal?;
                var result = Math.Abs(one.Value - two.Value);
                return result <= decimalTolerance;
            }

            if (numberOne is long || numberOne is long?)
            {
                var one = numberOne as long?;
                var two = numberTwo as long?;
                return one.Value == two.Value;
            }

            // Any other numeric type of the first value, for example short, ends in this
            // exception.
            throw new ArgumentException("Not supported numeric object type: " + numberOne.GetType()?.ToString());
        }

        #endregion Validation - Persistent aliases


        #region Validation - Xpo model

        /// <summary>
        /// Runs every model check on each class whose namespace starts with modelNamespace, ordered
        /// by class name. It returns null when no errors are found.
        /// </summary>
        public string? ValidateXpoModel(IUnitOfWorkFactory uowFactory, string modelNamespace = "VELTETOR.")
        {
            var errorReport = new StringBuilder(5000);
            // Holds one message for each error heading of the current class. It is cleared for
            // every class, and the capacity is only an initial size.
            var errNames = new Dictionary<string, string>(100);
            int foundErrorsCount = 0;


            using (var uow = uowFactory.CreateUnitOfWork())
            {
                #region model validation loop - for all elrivio classes with Namespace.StartsWith(modelNamespace)
                // The array is sorted by simple class name, so the report order does not depend on
                // dictionary order. Classes outside the namespace prefix are never checked.
                foreach (var classInfo in uow.Dictionary.Classes
                    .OfType<XPClassInfo>()
                    .Where(x => x.ClassType.Namespace.StartsWith(modelNamespace))
                    .ToArray()
                    .OrderBy(x => x.ClassType.Name))
                {
                    // The error dictionary is shared between the checks for a class, so a repeated
                    // key keeps only its last message.
                    errNames.Clear();

                    // The checks run in this fixed order on the shared dictionary, so a later
                    // check that uses the same heading replaces the earlier message.
                    ValidatePersistentAliases(uow, classInfo, errNames);

                    ValidateRules(uow, classInfo, errNames);

                    ValidateXPServerCriteiraCollection(uow, classInfo, errNames);

                    ValidateBusinessModelTypeProperties(classInfo, errNames);

                    ValidateDataSourceCriteria(uow, classInfo, errNames);

                    ValidateDataSourceCriteriaProperty(uow, classInfo, errNames);

                    ValidateDmsAttributes(uow, classInfo, errNames);

                    ValidateCustomPropertiesAttributes(uow, classInfo, errNames);

                    if (errNames.Count > 0)
                    {
                        // The total counts distinct headings, so errors that shared a heading are
                        // counted once.
                        foundErrorsCount += errNames.Count;
                        errorReport.AppendLine();
                        // The dashed lines are as long as the framed class name line, so the
                        // heading box lines up.
                        string typeLine = $"┋ {classInfo.ClassType.Name} ┋";
                        errorReport.AppendLine(new string('-', typeLine.Length));
                        errorReport.AppendLine(typeLine);
                        errorReport.AppendLine(new string('-', typeLine.Length));
                        int i = 0;
                        foreach (var item in errNames)
                        {
                            // Entries are numbered from 1 within each class, followed by their
                            // detail message.
                            errorReport.AppendLine($"[{++i}] {item.Key}");
                            errorReport.AppendLine($"detail: {item.Value}");
                        }
                    }
                }
                #endregion
            }

            // An empty report means no class added an error, so null is returned instead of an
            // empty heading.
            if (errorReport.Length == 0)
            {
                return null;
            }
            else
            {
                var messages = errorReport.ToString();
                return $"{Environment.NewLine}ERRORS IN XPO MODEL (Count: {foundErrorsCount}){Environment.NewLine}{messages}";
            }
        }

        /// <summary>
        /// A BusinessModelType property must take its choices from a DataSourceProperty that
        /// returns IEnumerable&lt;BusinessModelType&gt;. When several checks fail, the later
        /// message replaces the earlier one.
        /// </summary>
        private void ValidateBusinessModelTypeProperties(XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            if (classInfo.IsPersistent)
            {
                IEnumerable<XPMemberInfo>? members;
                // When the base class is persistent, only the class's own members are checked, as
                // in GetMembersToValidate, so inherited properties are checked once, on the base
                // class.
                if (classInfo.BaseClass?.IsPersistent == true)
                {
                    members = classInfo.OwnMembers;
                }
                else
                {
                    members = classInfo.Members;
                }

                var elrivioClassInfo = XpoCache.FindTypeInfo(classInfo.ClassType);
                // Only single-valued members of exactly BusinessModelType are checked; collections
                // and subclasses of it are not.
                foreach (var item in members.Where(x => !x.IsCollection && x.MemberType == typeof(BusinessModelType)))
                {
                    var memberInfo = elrivioClassInfo.FindMember(item.Name);

                    string message = null;
                    if (memberInfo.FindAttribute<DevExpress.Persistent.Base.DataSourceCriteriaAttribute>() != null)
                    {
                        message = $"property cannot have DataSourceCriteria attribute! Use DataSourceProperty which will return IEnumerable<BusinessModelType>.";
                    }
                    else if (memberInfo.FindAttribute<DevExpress.Persistent.Base.DataSourceCriteriaPropertyAttribute>() != null)
                    {
                        message = $"property cannot have DataSourceCriteriaProperty attribute! Use DataSourceProperty which will return IEnumerable<BusinessModelType>.";
                    }

                    // The DataSourceProperty checks run after the criteria checks, so, for
                    // example, a member with DataSourceCriteria and a DataSourceProperty pointing
                    // to a missing member reports only the invalid path.
                    var dataSourcePropertyAttr = memberInfo.FindAttribute<DevExpress.Persistent.Base.DataSourcePropertyAttribute>();
                    if (dataSourcePropertyAttr != null)
                    {
                        if (string.IsNullOrWhiteSpace(dataSourcePropertyAttr.DataSourceProperty))
                        {
                            message = $"property with empty DataSourceProperty value.";
                        }
                        else
                        {
                            // The source property is resolved on the owner type and must return
                            // IEnumerable of BusinessModelType; CustomCriteria null mode is then
                            // refused too.
                            var sourceMemberInfo = memberInfo.Owner.FindMember(dataSourcePropertyAttr.DataSourceProperty);
                            if (sourceMemberInfo == null)
                            {
                                message = $"invalid path to DataSourceProperty. DataSourceProperty value: {dataSourcePropertyAttr.DataSourceProperty}";
                            }
                            else if (!typeof(IEnumerable<BusinessModelType>).IsAssignableFrom(sourceMemberInfo.MemberType))
                            {
                                message = $"invalid return value of the DataSourceProperty. It must return IEnumerable<BusinessModelType>. DataSourceProperty value: {dataSourcePropertyAttr.DataSourceProperty}";
                            }
                            else if (dataSourcePropertyAttr.DataSourcePropertyIsNullMode == DevExpress.Persistent.Base.DataSourcePropertyIsNullMode.CustomCriteria)
                            {
                                message = $"invalid DataSourcePropertyIsNullMode, CustomCriteria in not supported in the {nameof(DevExpress.Persistent.Base.DataSourcePropertyAttribute)}.{nameof(DevExpress.Persistent.Base.DataSourcePropertyAttribute.DataSourcePropertyIsNullMode)}. DataSourceProperty value: {dataSourcePropertyAttr.DataSourceProperty}";
                            }
                        }
                    }

                    if (message != null)
                    {
                        // The heading includes the member name, so each property keeps its own
                        // entry in the class report.
                        errors[$"invalid BusinessModelType property - [{item.Name}]"] = message;
                    }
                }
            }
        }

        /// <summary>
        /// Forces the database to evaluate each persistent alias through a one-row view. Any
        /// exception is recorded as the error.
        /// </summary>
        private void ValidatePersistentAliases(IElrivioSession session, XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            // Persistent aliases are copied to an array first, so the loop works on a fixed member
            // list.
            foreach (var memberInfo in GetMembersToValidate(classInfo).Where(x => x.IsPersistentAlias).ToArray())
            {
                try
                {
                    using (var xpview = new ElrivioXPView(session, classInfo))
                    {
                        xpview.AddProperty(memberInfo.Name);
                        xpview.TopReturnedRecords = 1;
                        // Reading Count makes the view load, so the database must parse and run
                        // the alias expression. The one-record limit keeps the query small, and
                        // the read value is discarded.
                        _ = xpview.Count;
                    }
                }
                catch (Exception ex)
                {
                    var key = "invalid Persistent Alias [" + memberInfo.Name + "]";
                    var value = ex.Message;
                    errors[key] = value;
                }
            }
        }

        /// <summary>
        /// For each collection member with an XPServer criteria attribute, the criteria is composed
        /// for the owner type and run against the element type. For a criteria property attribute,
        /// it only checks that the named property exists on the owner.
        /// </summary>
        private void ValidateXPServerCriteiraCollection(IElrivioSession session, XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            foreach (var memberInfo in GetMembersToValidate(classInfo).Where(x => x.XPServerCollectionSourceCriteriaAttribute != null || x.XPServerCollectionSourceCriteriaPropertyAttribute != null).ToArray())
            {
                if (memberInfo.XPServerCollectionSourceCriteriaAttribute != null)
                {
                    var criteria = XPServerCollectionSourceCriteriaAttribute.ComposeTestCriteria(memberInfo.XPServerCollectionSourceCriteriaAttribute.Criteria, memberInfo.Owner.XPClassInfo.ClassType);
                    try
                    {
                        // The test view is built on the collection's element type, because the
                        // composed criteria is expressed against those elements.
                        using (var xpview = new ElrivioXPView(session, memberInfo.ListElementTypeInfo!.Type))
                        {
                            xpview.AddProperty("test", criteria, false);
                            xpview.TopReturnedRecords = 1;
                            _ = xpview.Count;
                        }
                    }
                    catch (Exception ex)
                    {
                        var key = "invalid XPServer criteria collection attribute for [" + memberInfo.Name + "]";
                        var value = ex.Message;
                        errors[key] = value;
                    }
                }
                else if (memberInfo.XPServerCollectionSourceCriteriaPropertyAttribute != null)
                {
                    // Only the presence of the named property is checked here; its type is not
                    // tested.
                    var propertyName = memberInfo.XPServerCollectionSourceCriteriaPropertyAttribute.PropertyName;
                    var property = memberInfo.Owner.FindMember(propertyName);
                    if (property == null)
                    {
                        var key = "invalid XPServer criteria property attribute for [" + memberInfo.Name + "]";
                        var value = $"Property [{propertyName}] was not found in the type [{memberInfo.Owner.FullName}]";
                        errors[key] = value;
                    }
                }
            }
        }

        private static void ValidateDataSourceCriteria(IElrivioSession session, XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            foreach (var memberInfo in GetMembersToValidate(classInfo).Where(x => x.DataSourceCriteriaAttribute != null).Where(x => x.MemberTypeInfo != null || x.ListElementTypeInfo != null).ToArray())
            {
                var elrivioTypeInfo = memberInfo.MemberTypeInfo ?? memberInfo.ListElementTypeInfo;
                var inputString = memberInfo.DataSourceCriteriaAttribute.DataSourceCriteria;
                // Collects every distinct placeholder path, which the owner-side IS NULL checks at
                // the end use.
                var thisRuns = new System.Collections.Generic.List<string>(3);
                var pos = 0;
                do
                {
                    // The search always starts from the beginning, because the Replace below
                    // removes each handled placeholder from the text.
                    pos = inputString.IndexOf(THIS_CONSTATNT);

                    if (pos >= 0)
                    {
                        // pos is the opening quote, so searching from pos + 1 finds the closing
                        // quote of the same placeholder.
                        var endQuote = inputString.IndexOf('\'', pos + 1);
                        // A missing closing quote stops the replacement loop, and the remaining
                        // text goes to the parser unchanged.
                        if (endQuote > pos)
                        {
                            // Example: "'@This.LabTest.LabTestType'" gives the propertyName
                            // "LabTest.LabTestType".
                            var propertyName = inputString.Substring(pos + THIS_CONSTATNT.Length, endQuote - pos - THIS_CONSTATNT.Length);
                            var valueString = "NULL";
                            var propInfo = classInfo.FindMember(propertyName);
                            if (propInfo != null)
                            {
                                // A DateTime property is replaced by a fixed date constant, a
                                // non-nullable type by the OperandValue text of its default value,
                                // and a nullable or unknown property by NULL.
                                if (propInfo.MemberType == typeof(DateTime) ||
                                    propInfo.MemberType == typeof(DateTime?))
                                {
                                    valueString = (new OperandValue(new DateTime(2025, 1, 1))).ToString();
                                }
                                else if (!TypeUtils.IsNullable(propInfo.MemberType))
                                {
                                    valueString = new OperandValue(TypeUtils.GetDefaultValue(propInfo.MemberType)).ToString();
                                }
                                else
                                {
                                    valueString = "NULL";
                                }
                            }

                            // Replace removes every copy of the same placeholder at once, so each
                            // name is added to thisRuns only once per distinct placeholder.
                            inputString = inputString.Replace($"{THIS_CONSTATNT}{propertyName}'", valueString);
                            thisRuns.Add(propertyName);
                        }
                        else
                        {
                            //-> bad format of string, no way to mitigate it in the criteria
                            pos = -1;
                        }
                    }

                } while (pos >= 0);

                try
                {
                    // The criteria is run against the member type if set, otherwise the list
                    // element type; the filter above guarantees one of them exists.
                    var criteria = session.ParseCriteriaSafely(inputString, true);
                    using (var xpview = new ElrivioXPView(session, elrivioTypeInfo.Type))
                    {
                        xpview.AddProperty("test", criteria, false);
                        xpview.TopReturnedRecords = 1;
                        _ = xpview.Count;
                    }
                }
                catch (Exception ex)
                {
                    var key = "invalid Data source criteria attribute for [" + memberInfo.Name + "]";
                    var value = ex.Message;
                    errors[key] = value;
                }

                // Each placeholder path is also checked against the owner type with an IS NULL
                // test, so a broken path on the owner side is reported on its own.
                foreach (var thisRun in thisRuns) // Validation of the nested 'This' runs e.g. '[@This.LabTest.LabTestType] = '
                {
                    try
                    {
                        // Example: the path "LabTest.LabTestType" is tested as
                        // "LabTest.LabTestType IS NULL" on the owner type, so each broken path
                        // gets its own heading.
                        var criteria = session.ParseCriteriaSafely(thisRun + " IS NULL", true);
                        using (var xpview = new ElrivioXPView(session, memberInfo.Owner.Type))
                        {
                            xpview.AddProperty("test", criteria, false);
                            xpview.TopReturnedRecords = 1;
                            _ = xpview.Count;
                        }

                    }
                    catch (Exception ex)
                    {
                        var key = $"invalid Data source criteria attribute for [{memberInfo.Name}] - (error in inner criteria '@This.{thisRun}')";
                        var value = ex.Message;
                        errors[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Members that have a DataSourceCriteriaProperty attribute and a member type must name a
        /// property of the owner whose type is exactly CriteriaOperator.
        /// </summary>
        private static void ValidateDataSourceCriteriaProperty(IElrivioSession session, XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            foreach (var memberInfo in GetMembersToValidate(classInfo).Where(x => x.DataSourceCriteriaPropertyAttribute != null).Where(x => x.MemberTypeInfo != null).ToArray())
            {
                var key = "invalid Data source criteria property attribute for [" + memberInfo.Name + "]";

                var propertyName = memberInfo.DataSourceCriteriaPropertyAttribute.DataSourceCriteriaProperty;
                var property = memberInfo.Owner.FindMember(propertyName);
                if (property == null)
                {
                    // Both failures use the same heading, so each member reports at most one of
                    // them.
                    errors[key] = $"Property [{propertyName}] was not found in the type [{memberInfo.Owner.FullName}]";
                }
                else if (property.MemberType != typeof(CriteriaOperator))
                {
                    errors[key] = $"Property [{propertyName}] must be of type CriteriaOperator (owner: [{memberInfo.Owner.FullName}])";
                }
            }
        }

        /// <summary>
        /// For each DMS data source and grouping configured for the class, the configured path is
        /// composed into a test criteria and run against DocumentLink, so a broken path fails in
        /// the database.
        /// </summary>
        private static void ValidateDmsAttributes(IElrivioSession session, XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            var typeInfo = XpoCache.FindTypeInfo(classInfo.ClassType);
            foreach (var settings in session.UnitOfWorkFactory.GetDmsRuntimeOptions().GetDataSources(typeInfo, false))
            {
                try
                {
                    var query = XPServerCollectionSourceCriteriaAttribute.ComposeTestCriteria(settings.Path, classInfo.ClassType);
                    var criteria = session.ParseCriteriaSafely(query, true);
                    using (var xpview = new ElrivioXPView(session, typeof(DocumentLink)))
                    {
                        xpview.AddProperty("test", criteria, false);
                        xpview.TopReturnedRecords = 1;
                        _ = xpview.Count;
                    }
                }
                catch (Exception ex)
                {
                    // The heading uses the data source name, while grouping errors below use the
                    // source type, so the two kinds stay apart.
                    var key = $"invalid DMS Data source configuration '{settings.Name}' for [{classInfo.ClassType.Name}]";
                    var value = ex.Message;
                    errors[key] = value;
                }
            }


            // Grouping settings are tested in the same way as data sources, each in its own try
            // block, so one failure does not stop the rest.
            foreach (var settings in session.UnitOfWorkFactory.GetDmsRuntimeOptions().GetGrouping(typeInfo, false))
            {
                try
                {
                    var query = XPServerCollectionSourceCriteriaAttribute.ComposeTestCriteria(settings.Path, classInfo.ClassType);
                    var criteria = session.ParseCriteriaSafely(query, true);
                    using (var xpview = new ElrivioXPView(session, typeof(DocumentLink)))
                    {
                        xpview.AddProperty("test", criteria, false);
                        xpview.TopReturnedRecords = 1;
                        _ = xpview.Count;
                    }
                }
                catch (Exception ex)
                {
                    var key = $"invalid DMS grouping configuration '{settings.SourceType}' for [{classInfo.ClassType.Name}]";
                    var value = ex.Message;
                    errors[key] = value;
                }
            }
        }

        /// <summary>
        /// When the class has a PathToCustomPropertySchemaGuid attribute, its path is parsed and
        /// run over the class, so an invalid path is reported under the attribute's name.
        /// </summary>
        private static void ValidateCustomPropertiesAttributes(IElrivioSession session, XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            var typeInfo = XpoCache.FindTypeInfo(classInfo.ClassType);
            var pathAttribute = typeInfo.FindAttribute<PathToCustomPropertySchemaGuidAttribute>(false);
            if (pathAttribute != null)
            {
                try
                {
                    var criteria = session.ParseCriteriaSafely(pathAttribute.Path, true);
                    using (var xpview = new ElrivioXPView(session, classInfo))
                    {
                        xpview.AddProperty(nameof(CustomPropertySchema), criteria, false);
                        xpview.TopReturnedRecords = 1;
                        _ = xpview.Count;
                    }
                }
                catch (Exception ex)
                {
                    var key = $"invalid '{nameof(PathToCustomPropertySchemaGuidAttribute)}' for [{classInfo.ClassType.Name}]";
                    var value = ex.Message;
                    errors[key] = value;
                }
            }
        }



        /// <summary>
        /// When the base class is persistent, only the class's own members are returned, so
        /// inherited members are checked once, on the base class.
        /// </summary>
        private static IEnumerable<ElrivioMemberInfo> GetMembersToValidate(XPClassInfo classInfo)
        {
            // A non-persistent class yields no members, so the member-based checks do nothing for
            // it.
            if (classInfo.IsPersistent)
            {
                IEnumerable<XPMemberInfo>? members = null;
                if (classInfo.BaseClass?.IsPersistent == true)
                {
                    members = classInfo.OwnMembers;
                }
                else
                {
                    members = classInfo.Members;
                }

                foreach (XPMemberInfo item in members)
                {
                    // Members without ElrivioMemberInfo are skipped, so only members with that
                    // info are checked.
                    ElrivioMemberInfo? elrivioMemberInfo = item.ToElrivioMemberInfo(false);
                    if (elrivioMemberInfo != null)
                    {
                        yield return elrivioMemberInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Class-level rules are checked first, then rules on the class's own members.
        /// </summary>
        private void ValidateRules(IElrivioSession session, XPClassInfo classInfo, Dictionary<string, string> errors)
        {
            // The class is cast to XPTypeInfo to read its attributes; each rule attribute found is
            // checked by ValidateRule.
            foreach (var ruleAttribute in ((XPTypeInfo)classInfo).Attributes.OfType<DevExpress.Persistent.Validation.RuleBaseAttribute>())
            {
                ValidateRule(session, classInfo, ruleAttribute, errors);
            }

            // Only the class's own members are read, so rules on inherited members are checked
            // when the class that declares them is visited.
            foreach (var memberInfo in classInfo.OwnMembers)
            {
                foreach (var ruleAttribute in ((XPTypeInfo)memberInfo).Attributes.OfType<DevExpress.Persistent.Validation.RuleBaseAttribute>())
                {
                    ValidateRule(session, classInfo, ruleAttribute, errors);
                }
            }
        }

        /// <summary>
        /// Checks a rule's TargetCriteria against the class and, for criteria rules, also its
        /// Criteria and UsedProperties.
        /// </summary>
        private void ValidateRule(IElrivioSession session, XPClassInfo classInfo, DevExpress.Persistent.Validation.RuleBaseAttribute ruleAttribute, Dictionary<string, string> errors)
        {
            if (!string.IsNullOrWhiteSpace(ruleAttribute.TargetCriteria))
            {
                // Each failing rule adds a heading that carries its name, so two rules with the
                // same name share one entry.
                CriteriaValidationResult validationResult = session.Session.ValidateCriteria(classInfo.ClassType, ruleAttribute.TargetCriteria, false);
                if (!validationResult.IsValid)
                {
                    var key = "rule [" + ruleAttribute.Name + "] has invalid TargetCriteria";
                    var value = validationResult.Exception.Message;
                    errors[key] = value;
                }
            }

            if (ruleAttribute is DevExpress.Persistent.Validation.RuleCriteriaAttribute ruleCriteriaAttribute)
            {
                ValidateRuleCriteriaAttribute(session, ruleCriteriaAttribute, classInfo, errors);
            }
        }

        private void ValidateRuleCriteriaAttribute(IElrivioSession session, DevExpress.Persistent.Validation.RuleCriteriaAttribute ruleCriteriaAttribute, XPClassInfo info, Dictionary<string, string> errors)
        {
            // Only attributes that also implement IRuleCriteriaProperties and have a non-blank
            // Criteria get the criteria check.
            if (ruleCriteriaAttribute is DevExpress.Persistent.Validation.IRuleCriteriaProperties propertiesAttribute && !string.IsNullOrWhiteSpace(propertiesAttribute.Criteria))
            {
                CriteriaValidationResult validationResult = session.Session.ValidateCriteria(info.ClassType, propertiesAttribute.Criteria, false);
                if (!validationResult.IsValid)
                {
                    var key = "rule [" + ruleCriteriaAttribute.Name + "] has invalid Criteria";
                    var value = validationResult.Exception.Message;
                    errors[key] = value;
                }
            }

            if (!string.IsNullOrWhiteSpace(ruleCriteriaAttribute.UsedProperties))
            {
                // Names are split on commas and trimmed only after sorting, so the sort works on
                // the text as written, spaces included.
                var names = ruleCriteriaAttribute.UsedProperties.Split(new char[] { ',' });
                var invalidNames = new List<string>();
                // The names are sorted, so the invalid list in the message is in alphabetical
                // order.
                foreach (var name in names.Order())
                {
                    var property = name.Trim();
                    try
                    {
                        // Each path is resolved against the class, and any exception marks that
                        // name as invalid; all bad names then share one entry.
                        MemberInfoCollection.ParsePath(info, property);
                    }
                    catch
                    {
                        invalidNames.Add(property);
                    }
                }

                if (invalidNames.Count > 0)
                {
                    var key = "rule [" + ruleCriteriaAttribute.Name + "] has invalid UsedProperties";
                    var value = "invalid properties => " + string.Join(", ", invalidNames);
                    errors[key] = value;
                }
            }
        }

        #endregion Validation - Xpo model


        #region Factory pattern

        /// <summary>
        /// Creates a new instance on every call, so each validator has its own cached lists.
        /// </summary>
        public static ApplicationValidator CreateValidator()
        {
            // Non-public constructors are allowed, which is needed because the base constructor is
            // protected.
            if (!(Activator.CreateInstance(DefaultValidatorType, true) is ApplicationValidator validator))
            {
                // Raised when the created object is not an ApplicationValidator, for example when
                // DefaultValidatorType was set to something else by reflection.
                throw new InvalidOperationException($"{nameof(DefaultValidatorType)} must be of type '{nameof(ApplicationValidator)}'. {nameof(DefaultValidatorType)}: {DefaultValidatorType}");
            }

            return validator;
        }

        /// <summary>
        /// This can be used for unit tests.
        /// </summary>
        /// <param name="validatorType"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public static void ChangeValidatorType(Type validatorType)
        {
            // Only the type is checked here. Whether it can be created is found out later, in
            // CreateValidator.
            if (!typeof(ApplicationValidator).IsAssignableFrom(validatorType))
            {
                // Rejects types outside the ApplicationValidator hierarchy. An abstract subclass,
                // or one without a parameterless constructor, still passes here.
                throw new InvalidOperationException($"Paramenter '{nameof(validatorType)}' must be of type '{nameof(ApplicationValidator)}'. Current parameter value: {validatorType}");
            }

            // The new type affects every later CreateValidator call in the process until it is
            // changed again.
            DefaultValidatorType = validatorType;
        }

        #endregion Factory pattern


        #region Stored data validation only

        public bool ValidateStoredObject(StoredObjectData data)
        {
            return true;
        }

        #endregion Stored data validation only
    }
}
