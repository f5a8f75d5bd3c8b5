/*
 * Describes one importable column: its name, the model member it maps to, the resolved value type,
 * and a ColumnType that tells the importer how to convert cell values. The kind is either supplied
 * through the internal constructor or inferred in Init from the member's metadata. For time spans
 * a TimeSpanConverter is prepared alongside. Init also flags string members stored as json through
 * a persistent alias, and marks members carrying IgnoreSystemObjectValidationAttribute to be
 * skipped on update. All state is set during construction; only DirectAssociationInfo can be
 * changed later.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata
{
    public class ImportColumn
    {
        public string Name { get; private set; }

        public string JsonCustomPropertyName { get; private set; }

        public ElrivioMemberInfo MemberInfo { get; private set; }

        /// <summary>
        /// Contains info to the direct Association property if exists
        /// </summary>
        public ElrivioMemberInfo DirectAssociationInfo { get; set; }

        public ColumnType Type { get;  private set; }

        public bool SkipOnUpdate { get;  private set; }

        public TimeSpanConverter TimeSpanConverter { get; private set; }

        public Type UnderlyingType { get; private set; }
        public bool IsStringJsonColumn { get; private set; }

        /// <summary>
        /// Used when the column kind is already known, e.g. by CreateDocumentsColumn. For
        /// JsonCustomProperty columns the first character of the name is dropped, so a name
        /// "xColor" gives the property name "Color".
        /// </summary>
        internal ImportColumn(string name, ElrivioMemberInfo memberInfo, Type underlyingType, ColumnType columnType)
        {
            Init(name, memberInfo, underlyingType, columnType);
            if (columnType==ColumnType.JsonCustomProperty)
            {
                string columnName = Name;
                JsonCustomPropertyName= columnName.Substring(1, columnName.Length - 1);
            }
        }

        /// <summary>
        /// Infers the column kind from the member and uses its underlying member type as the value
        /// type, so memberInfo must not be null here.
        /// </summary>
        public ImportColumn(string name, ElrivioMemberInfo memberInfo)
        {
            Init(name, memberInfo, memberInfo.UnderlyingMemberType);
        }


        private void Init(string name, ElrivioMemberInfo memberInfo, Type underlyingType, ColumnType? columnType=null)
        {
            Name = name;
            MemberInfo = memberInfo;
            UnderlyingType = underlyingType;
            
            // Inference tests in a fixed order and the first match wins. The order is collection
            // associations, then referenced types (business model type, JSON object or plain
            // reference), then enum, Type, DateTime, string and byte array. A time-span converter
            // is tried last, and anything else stays Undefined. For example, an int member that
            // reaches the last branch becomes TimeSpan when it has a
            // TimeSpanEditorOptionsAttribute, and stays Undefined without one.
            if (!columnType.HasValue)
            {
                columnType = ColumnType.Undefined;
                if (memberInfo.IsList && (memberInfo.IsAssociation || memberInfo.ManyToManyAliasAttribute!=null))
                {
                    columnType = ColumnType.XPCollection;
                }
                else if (memberInfo.MemberTypeInfo != null)
                {
                    if (memberInfo.MemberTypeInfo.Type == typeof(BusinessModelType))
                    {
                        columnType = ColumnType.BusinessModelType;
                    }
                    else if (memberInfo.MemberTypeInfo.Type== typeof(XpoJsonObject))
                    {
                        columnType=ColumnType.XpoJsonObject;
                    }
                    else
                    {
                        columnType = ColumnType.XPReference;
                    }
                }
                else if (underlyingType.IsEnum)
                {
                    columnType = ColumnType.Enum;
                }
                else if (underlyingType == typeof(Type))
                {
                    columnType = ColumnType.Type;
                }
                else if (underlyingType==typeof(DateTime))
                {
                    columnType = ColumnType.DateTime;
                }
                else if (underlyingType==typeof(string))
                {
                    columnType = ColumnType.String;
                }
                else if (underlyingType == typeof(byte[]))
                {
                    columnType = ColumnType.ByteArray;
                }
                else
                {
                    InitTimeSpanConverter();

                    if (TimeSpanConverter!=null)
                    {
                        columnType = ColumnType.TimeSpan;
                    }
                }
            }
            else
            {
                // With an explicit kind only TimeSpan needs extra setup; all other explicit kinds
                // get no converter.
                switch (columnType)
                {
                    case ColumnType.TimeSpan:
                        InitTimeSpanConverter();
                        break;
                }
            }

            // This check runs after the kind is settled, so it applies to explicit and inferred
            // String columns alike.
            if (columnType == ColumnType.String && memberInfo != null && memberInfo.IsPersistentAlias && memberInfo.XPMemberInfo.MappingFieldDBTypeName == "json")
            {
                IsStringJsonColumn = true;
            }

            Type = columnType.Value;

            // Without member info the column is never skipped on update.
            SkipOnUpdate = memberInfo?.HasAttribute(typeof(IgnoreSystemObjectValidationAttribute)) ?? false;
        }

        private void InitTimeSpanConverter()
        {
            // Uses the member's own TimeSpanEditorOptionsAttribute when present. A member whose
            // underlying type is exactly TimeSpan but has no such attribute gets a built-in
            // default attribute. Other types without the attribute get no converter, which Init
            // reads as not a time span.
            var timeSpanAttribute = MemberInfo.FindAttribute<TimeSpanEditorOptionsAttribute>();
            if (timeSpanAttribute == null && MemberInfo.UnderlyingMemberType == typeof(TimeSpan))
            {
                timeSpanAttribute = new TimeSpanEditorOptionsAttribute(24, TimeSpanUnit.Day, "10000000d", "0h", "d|h|m", "0h", false);
            }

            if (timeSpanAttribute != null)
            {
                // Nullability is taken from MemberType rather than the underlying type, so a
                // TimeSpan? member yields a nullable converter.
                TimeSpanConverter = new TimeSpanConverter(MemberInfo.MemberType.IsNullable(), timeSpanAttribute.NumberOfHoursInOneDay, timeSpanAttribute.EmptyNotNullvalue, timeSpanAttribute.TimeSpanUnit);
            }
        }

        public static ImportColumn CreateDocumentsColumn(ElrivioMemberInfo documentSetMemberInfo)
        {
            // Document columns always use the fixed name "Documents" and Document as value type,
            // whatever the member is called.
            return new ImportColumn("Documents", documentSetMemberInfo, typeof(Document), ColumnType.Documents);
        }
    }
}
