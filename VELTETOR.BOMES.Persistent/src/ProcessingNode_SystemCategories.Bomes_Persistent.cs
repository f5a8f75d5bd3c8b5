/*
 * Holds the property-name and size constants shared by the node's attributes, its mapping
 * registration and its change handling. The partial declaration also adds the code-identified and
 * named-object interfaces to the class.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.BOMES.Persistent
{
    public abstract partial class ProcessingNode : FactoryData.IBomesCodeIdentifiedObject, ICodeIdentifiedEditableObject, INamedObject
    {
        #region Constants
        /// <summary>
        /// These names must match the property names used in RegisterEntity, the attributes and
        /// OnChangedCore.
        /// </summary>
        public const string CodePropertyName = "Code";
        /// <summary>
        /// The sizes must stay equal to the [Size] attributes on the matching properties.
        /// </summary>
        public const int CodePropertySize = 255;

        public const string DateInsertPropertyName = "DateInsert";

        public const string DateUpdatePropertyName = "DateUpdate";

        public const string DescriptionPropertyName = "Description";
        /// <summary>
        /// Description may hold up to 2000 characters.
        /// </summary>
        public const int DescriptionPropertySize = 2000;

        public const string GuidPropertyName = "Guid";

        public const string IdPropertyName = "Id";

        public const string IdOriginalPropertyName = "IdOriginal";
        /// <summary>
        /// IdOriginal's Size attribute and its registration use NamePropertySize; both values are
        /// 255.
        /// </summary>
        public const int IdOriginalPropertySize = 255;

        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        /// <summary>
        /// Both author and owner names are limited to 100 characters.
        /// </summary>
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// Used by the ProcessingNodeType setter as the change-notification name.
        /// </summary>
        public const string ProcessingNodeTypePropertyName = "ProcessingNodeType";

        public const string InputFlowsPropertyName = "InputFlows";

        /// <summary>
        /// Built with nameof, so it follows a rename of the MonitoringBoard property; the other
        /// names are plain literals.
        /// </summary>
        public const string MonitoringBoardPropertyName = nameof(MonitoringBoard);

        public const string MonitoringLogsPropertyName = "MonitoringLogs";

        public const string OutputFlowsPropertyName = "OutputFlows";

        public const string ProcessingNodeEventsPropertyName = "ProcessingNodeEvents";

        public const string ProcessingNodeInfoPropertyName = "ProcessingNodeInfo";

        /// <summary>
        /// OnChangedCore compares propertyName against this and CodePropertyName to decide whether
        /// to request board versioning.
        /// </summary>
        public const string ResourcePropertyName = "Resource";
        #endregion
    }
}
