/*
 * Builds an empty import template workbook from the XPO class dictionary. InitClassInfoChain
 * selects non-abstract persistent classes that pass the namespace and type filters. It then orders
 * them so that each class follows the classes its persistent association members reference. Export
 * rebuilds that chain on every call and writes one sheet per class, with the writable persistent
 * member names in the first row. The filter sets must be filled before Export is called.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling.Attributes;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport
{
    public class WorkbookExporter
    {
        public XPDictionary Dictionary { get; }
        public HashSet<string> ExportedNamespaces { get; } = new HashSet<string>();
        public HashSet<string> ExcludedNamespaces { get; } = new HashSet<string>();
        public HashSet<Type> ExcludedTypes { get; } = new HashSet<Type>();

        /// <summary>
        /// Classes in dependency order: a class is added only after the classes it references,
        /// unless a cycle cut the recursion short.
        /// </summary>
        private HashSet<XPClassInfo> ClassInfoChain { get; } = new HashSet<XPClassInfo>();
        /// <summary>
        /// Marks classes already visited, so recursion stops on cycles and duplicates; a class
        /// enters this set before it enters ClassInfoChain.
        /// </summary>
        private HashSet<XPClassInfo> ProcessingQueue { get; } = new HashSet<XPClassInfo>();

        public WorkbookExporter(XPDictionary dictionary)
        {
            Dictionary = dictionary;
            
            // Any class assignable to these types, subclasses included, is filtered out in
            // InitClassInfoChain.
            ExcludedTypes.Add(typeof(BusinessModelling.BaseSystemInfo));
            ExcludedTypes.Add(typeof(BusinessModelling.SystemLog));
        }

        /// <summary>
        /// Writes the template: one sheet per class in the order of the chain, named as the importer looks
        /// it up (import alias or type name), whose first row names the writable persistent members.
        /// </summary>
        public Workbook Export()
        {
            InitClassInfoChain();
            Workbook workbook = new Workbook();
            int index = 0;
            foreach (var classInfo in ClassInfoChain)
            {
                // a new workbook already holds one empty sheet, which takes the first class
                Worksheet worksheet = index++ == 0 ? workbook.Worksheets[0] : workbook.Worksheets.Add();
                // The sheet is named after the ImportAlias value if the class has one, otherwise
                // after the short type name; for example, a class Customer without an alias gives
                // the sheet 'Customer'.
                worksheet.Name = (classInfo.FindAttributeInfo(typeof(ImportAliasAttribute)) as ImportAliasAttribute)?.Alias ?? classInfo.ClassType.Name;
                // Keys, read-only members and ServiceField members are dropped, so only writable,
                // non-key columns appear.
                string[] columns = classInfo.PersistentProperties.OfType<XPMemberInfo>()
                                            .Where(i => !i.IsKey && !i.IsReadOnly && i is not ServiceField)
                                            .Select(i => i.Name)
                                            .ToArray();
                for (int i = 0; i < columns.Length; i++)
                {
                    // Row 0 holds only headers, and column i gets the i-th member name; for
                    // example, the columns {Name, Code} fill A1 and B1.
                    worksheet[0, i].Value = columns[i];
                }
            }
            return workbook;
        }

        public void InitClassInfoChain()
        {
            // Clearing both sets lets repeated calls start fresh instead of keeping the old chain.
            ClassInfoChain.Clear();
            ProcessingQueue.Clear();

            // The namespace filters are plain prefix matches on the full name, so 'App.Data' also
            // matches 'App.DataExtra.Item'; an empty ExportedNamespaces set admits every
            // namespace.
            var classInfos = Dictionary.Classes
                                       .OfType<XPClassInfo>()
                                       .Where(i =>
                                        {
                                            if (!i.IsAbstract && i.IsPersistent)
                                            {
                                                // has exported types and the class is in one of them
                                                if (ExportedNamespaces.Count == 0 || ExportedNamespaces.Any(j => i.FullName.StartsWith(j)))
                                                    // does not contain it in the excluded namespaces
                                                    if (!ExcludedNamespaces.Any(j => i.FullName.StartsWith(j)))
                                                        // is not assignable from one of the excluded types
                                                        return !ExcludedTypes.Any(j => j.IsAssignableFrom(i.ClassType));
                                            }
                                            return false;
                                        })
                                        .ToArray();

            foreach (var classInfo in classInfos)
            {
                // RegisterClassInfo also pulls in referenced classes, even ones this filter would
                // have dropped.
                RegisterClassInfo(classInfo);
            }
        }

        private void RegisterClassInfo(XPClassInfo classInfo)
        {
            if (!ProcessingQueue.Add(classInfo))
                return;

            // Only members that are both persistent and associations count as dependencies; their
            // ReferenceType is the class at the other end.
            var members = classInfo.Members.Where(i => i.IsPersistent && i.IsAssociation).ToArray();
            foreach (var member in members)
            {
                // Recursing before adding places referenced classes earlier; for example, if Order
                // references Customer, Customer is added first.
                RegisterClassInfo(member.ReferenceType);
            }

            // This line is reached only on a class's first visit, so each class enters the chain
            // once.
            ClassInfoChain.Add(classInfo);
        }
    }
}
