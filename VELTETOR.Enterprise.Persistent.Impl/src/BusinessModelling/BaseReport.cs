/*
 * Stores a persistent report definition and serves it to the ReportsV2 module through the
 * IReportDataV2 family of interfaces. The layout is kept as bytes in Content. The data type is a
 * BusinessModelType, resolved from a full type name. The parameters type is kept only as a name
 * and looked up in XafTypesInfo when it is read. Code and IdOriginal are derived from Name when
 * Code is empty. Cloning builds a numbered code and display name from the source's code prefix and
 * a localized clone word, counting existing matches both in the database and in the session. It
 * then writes the new name into the layout, saves the layout back to Content and gives the clone a
 * fresh IdOriginal.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using DevExpress.XtraReports.UI;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [AppearanceRule("Report_Hide_ViewItems_By_Roles", Enabled = DevExpress.Utils.DefaultBoolean.False, Method = "IsDisabledRuleAppliedForCurrentUser", Context = "DetailView", TargetItems = "IsSubReport;IsInplaceReport")]
    [DeferredDeletion(true)]
    public abstract partial class BaseReport : ElrivioBaseObject, IReportDataV2, IReportDataV2Writable, IInplaceReportV2, IAfterCloningCustomization, ICodeIdentifiedObject, IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject, IInt32IdentifiedObject, IIntIdentifiedObject, ISystemObject, ITaggingSupported
    {
        private string code = string.Empty;
        public const string CodePropertyName = nameof(Code);
        public const int CodePropertySize = 255;

        public const string ContentPropertyName = nameof(Content);

        private string criteria = string.Empty;
        public const string CriteriaPropertyName = nameof(Criteria);
        public const int CriteriaPropertySize = -1;
        /// <summary>
        /// Criteria are built against the same type the report reads; this is null when no
        /// ReportObjectType is set.
        /// </summary>
        [MemberDesignTimeVisibility(false)]
        public Type CriteriaObjectType
        {
            get
            {
                return GetDataType();
            }
        }

        /// <summary>
        /// Stored under fixed column names through the converter; OnSavingInternal assigns both
        /// with SetPropertyValue, so change notification still fires.
        /// </summary>
        [Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = nameof(DateInsert);

        [Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = nameof(DateUpdate);

        private string description = string.Empty;
        public const string DescriptionPropertyName = nameof(Description);
        public const int DescriptionPropertySize = 2000;

        private Guid guid;
        public const string GuidPropertyName = nameof(Guid);

        private int id;
        public const string IdPropertyName = nameof(Id);

        private string idOriginal = string.Empty;
        public const string IdOriginalPropertyName = nameof(IdOriginal);
        public const int IdOriginalPropertySize = 255;

        private bool isInplaceReport;
        public const string IsInplaceReportPropertyName = nameof(IsInplaceReport);

        private bool isSubReport;
        public const string IsSubReportPropertyName = nameof(IsSubReport);

        private bool isSystemObject;
        public const string IsSystemObjectPropertyName = nameof(IsSystemObject);

        private string name = string.Empty;
        public const string NamePropertyName = nameof(Name);
        public const int NamePropertySize = 255;

        private int orderIndex;
        public const string OrderIndexPropertyName = nameof(OrderIndex);

        private string objectLastUpdateAuthorName = string.Empty;
        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        private int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);

        private string objectOwnerName = string.Empty;
        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// Not persisted; only ParametersObjectTypeName is stored, so each read repeats the lookup,
        /// and an unknown or empty name yields null.
        /// </summary>
        [NonPersistent]
        [SettingsBindable(true)]
        [TypeConverter(typeof(ReportParametersObjectTypeConverter))]
        [VisibleInListView(false)]
        [Localizable(true)]
        public Type ParametersObjectType
        {
            get
            {
                return !string.IsNullOrEmpty(ParametersObjectTypeName)
                       ? DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(ParametersObjectTypeName)?.Type
                       : null;
            }

            set
            {
                // The setter goes through SetParametersObjectType, so types outside
                // ReportParametersObjectBase are rejected here too.
                SetParametersObjectType(value);
            }
        }

        private string parametersObjectTypeName = string.Empty;
        public const string ParametersObjectTypeNamePropertyName = nameof(ParametersObjectTypeName);
        public const int ParametersObjectTypeNamePropertySize = 512;

        private BusinessModelType reportObjectType;
        public const string ReportObjectTypePropertyName = nameof(ReportObjectType);

        public const string ReportObjectTypeFullNamePropertyName = nameof(ReportObjectTypeFullName);
        /// <summary>
        /// Finds the TypeObject whose Id matches this report's ReportObjectType and returns its
        /// FullName; the in-memory variant uses the same text.
        /// </summary>
        public const string ReportObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.ReportObjectType]].Single([FullName])";
        public const string ReportObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.ReportObjectType]].Single([FullName])";

        public const string EmailBodyTemplateReportDeliveriesPropertyName = nameof(EmailBodyTemplateReportDeliveries);

        public const string ReportDeliveriesPropertyName = nameof(ReportDeliveries);

        private TagCollection tagCollection;

        private string tags = string.Empty;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BaseReport(Session session, Type dataType) : base(session)
        {
            // A null dataType throws; the type is then stored by full name through SetDataType.
            ElrivioArgumentException.ThrowIfNull(dataType, nameof(dataType));
            this.SetDataType(dataType.FullName);
        }

        public bool IsDisabledRuleAppliedForCurrentUser()
        {
            // Returns false only for a permission-policy user whose AccountType is numerically at
            // or above Administrator; a missing user or any other user type gives true.
            if ((this.ElrivioSession.GetCurrentUserFromSecurity() as IElrivioPermissionPolicyUser) is IElrivioPermissionPolicyUser user && (int)user.AccountType >= (int)SecurityAccountType.Administrator)
            {
                return false;
            }
            return true;
        }

        private void UpdateCodeFromName(bool isOverride)
        {
            // With isOverride false this runs only when Code is blank; for example, a Name of
            // "Sales Report" gives "Sales_Report" for both IdOriginal and Code, and a null Name
            // sets both to null.
            if (isOverride || string.IsNullOrWhiteSpace(Code))
            {
                var code = Name?.StripDiacritics().Replace(" ", "_");
                IdOriginal = code;
                Code = code;
            }
        }

        public Type GetDataType()
        {
            return ReportObjectType?.SystemType;
        }

        public XtraReport LoadReportLayout()
        {
            // The returned report is built by ElrivioReportDataProvider from this object; the
            // clone path below disposes it with using.
            return ElrivioReportDataProvider.LoadReport(this);
        }

        public void SaveReportLayoutToContent(Stream stream)
        {
            using (MemoryStream reportLayout = new MemoryStream())
            {
                // The source stream is rewound first, so a stream just written, such as the
                // clone's saved layout, is copied whole; a stream that cannot seek throws here.
                stream.Seek(0, SeekOrigin.Begin);
                stream.CopyTo(reportLayout);
                this.Content = reportLayout.ToArray();
            }
        }

        public void SetDataType(string dataTypeFullName)
        {
            // A blank name clears the data type rather than attempting a lookup.
            if (string.IsNullOrWhiteSpace(dataTypeFullName))
            {
                ReportObjectType = null;
                return;
            }

            // The type is resolved again only when none is set, the current one is invalid, or its
            // full name differs, so the same type is not reassigned.
            if (ReportObjectType == null || !ReportObjectType.IsValid || ReportObjectType.SystemType.FullName != dataTypeFullName)
            {
                ReportObjectType = BusinessModelType.Get(dataTypeFullName);
            }
        }

        public void SetDataType(Type newDataType)
        {
            SetDataType(newDataType?.FullName);
        }

        public void SetDisplayName(string displayName)
        {
            Name = displayName;
        }

        public void SetParametersObjectType(Type parametersObjectType)
        {
            // Null is allowed and clears the stored name to null; any other type must derive from
            // ReportParametersObjectBase.
            if (parametersObjectType != null && !typeof(ReportParametersObjectBase).IsAssignableFrom(parametersObjectType))
            {
                throw new InvalidOperationException($"{nameof(parametersObjectType)} must be assignable from {nameof(ReportParametersObjectBase)}");
            }
            ParametersObjectTypeName = parametersObjectType?.FullName;
        }

        string IReportDataV2.DisplayName
        {
            get
            {
                return Name;
            }
        }

        Type IReportDataV2.DataType
        {
            get
            {
                return GetDataType();
            }
        }

        string IInplaceReportV2.DataTypeName
        {
            get
            {
                // Unlike GetDataType, which returns SystemType whatever IsValid is, this gives
                // null for an invalid type.
                return ReportObjectType?.IsValid == true ? ReportObjectType.SystemType.FullName : null;
            }
        }

        void IReportDataV2Writable.SetContent(byte[] content)
        {
            Content = content;
        }

        /// <summary>
        /// Predefined reports are not supported: IsPredefined is always false and
        /// PredefinedReportType always null.
        /// </summary>
        void IReportDataV2Writable.SetPredefinedReportType(Type reportType)
        {
            // Nothing needs to be done
        }

        bool IReportDataV2.IsPredefined { get { return false; } }

        Type IReportDataV2.PredefinedReportType { get { return null; } }

        TagCollection ITaggingSupported.Tags
        {
            get
            {
                return TagCollection;
            }
        }

        void IAfterCloningCustomization.CustomizeAfterCloning(ElrivioBaseObject sourceObj)
        {
            // Cloning onto the same instance is skipped, so that case changes nothing.
            if (this != sourceObj)
            {
                BaseReport _sourceObj = (BaseReport)sourceObj;
                BaseReport _targetObj = this;
                var cloneLocalized = LocalizationResource.Clone;
                // The prefix keeps the source Code up to its first hyphen; if the localized word
                // were "Copy", a source code of "SALES-Copy[2]" would give "SALES-Copy", so
                // cloning a clone does not stack suffixes.
                var cloneReportCode = $"{_sourceObj.Code.Split('-')[0]}-{cloneLocalized}";
                // Counts persisted reports whose Code contains the prefix; their Ids are kept so
                // in-memory matches that are already counted are not counted twice.
                var foundObjectIds = new XPQuery<BaseReport>(Session).Where(x => x.Code.Contains(cloneReportCode)).Select(x => x.Id).ToArray();
                int count = foundObjectIds.Length;
                string reportCodeToCheck = cloneReportCode.ToLowerInvariant();

                // This adds in-session reports other than this one whose code contains the prefix,
                // ignoring case, when they are new or absent from the query result, so unsaved
                // clones still get distinct numbers.
                foreach (BaseReport report in ElrivioSession.FindObjectsInMemory<BaseReport>(false))
                {
                    if (!ReferenceEquals(this, report)
                        && report.Code is string reportCode 
                        && reportCode.Contains(reportCodeToCheck, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (report.IsNewObject || !foundObjectIds.Contains(report.Id))
                        {
                            ++count;
                        }
                    }
                }

                var name = _sourceObj.Name;
                // A suffix starting with a hyphen and the clone word is cut from the source name
                // only when it is found after position 0; for example, "Sales-Copy[1]" becomes
                // "Sales".
                var end = _sourceObj.Name.IndexOf("-" + cloneLocalized, StringComparison.Ordinal);
                if (end > 0)
                {
                    name = _sourceObj.Name.Substring(0, end);
                }

                // The number is count plus one; with two matches found, the code is
                // "SALES-Copy[3]" and the display name is "Sales-Copy[3]".
                var code = $"{cloneReportCode}[{count + 1}]";
                var displayName = $"{name}-{cloneLocalized}[{count + 1}]";
                
                _targetObj.SetDisplayName(displayName);
                _targetObj.Code = code;
                using (XtraReport report = _targetObj.LoadReportLayout())
                {
                    using (MemoryStream reportLayout = new MemoryStream())
                    {
                        // The DisplayName entries are copied to an array first because entries are
                        // removed from LocalizationItems inside the loop.
                        var displayNames = report.LocalizationItems.Where(x => x.Path == "DisplayName").ToArray();
                        report.DisplayName = displayName;

                        foreach (LocalizationItem item in displayNames)
                        {
                            // Only the Default culture keeps its entry and takes the new name;
                            // entries for other cultures are dropped so they cannot show the
                            // source's name.
                            if (item.Culture == "Default")
                            {
                                item.Value = displayName;
                            }
                            else
                            {
                                report.LocalizationItems.Remove(item);
                            }
                        }

                        report.SaveLayoutToXml(reportLayout);
                        // SaveLayoutToXml leaves the stream positioned at its end, and
                        // SaveReportLayoutToContent rewinds it before copying.
                        SaveReportLayoutToContent(reportLayout);
                    }
                }

                // The clone gets its own IdOriginal. Because it is not blank, saving keeps it
                // unless the clone is a system object, in which case Code replaces it.
                _targetObj.IdOriginal = Guid.NewGuid().ToString();
            }
        }
    }
}
