// Stands in for DevExpress.Xpo.Session (reading objects from the data layer), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo
{
    public partial class Session
    {
        private Dictionary<int, XPClassInfo> objectTypesByOid;

        /// <summary>Makes sure the data store has the tables of the classes (the data layer remembers what it created).</summary>
        internal void EnsureSchema(params XPClassInfo[] classInfos)
        {
            if (dataLayer is BaseDataLayer layer)
            {
                layer.EnsureSchema(classInfos);
            }
            else
            {
                dataLayer?.UpdateSchema(false, classInfos.Where(c => c != null && c.IsPersistent).ToArray());
            }
        }

        /// <summary>The persistent classes whose tables hold objects of the class: its chain up to the root, and all classes below.</summary>
        private IEnumerable<XPClassInfo> HierarchyOf(XPClassInfo classInfo)
        {
            var root = classInfo.IdClass;
            if (root == null)
            {
                return Array.Empty<XPClassInfo>();
            }

            return dictionary.Classes.OfType<XPClassInfo>().Where(c => c.IsPersistent && ReferenceEquals(c.IdClass, root)).ToList();
        }

        private static SelectStatement SelectAll(DBTable table, CriteriaOperator condition, SelectStatement select = null)
        {
            select ??= new SelectStatement(table, "N0") { Condition = condition };
            foreach (var column in table.Columns)
            {
                select.Operands.Add(new QueryOperand(column.Name, "N0", column.ColumnType));
            }

            return select;
        }

        private sealed class TableRows
        {
            public DBTable Table;
            public Dictionary<string, int> Columns;
            public Dictionary<object, object[]> ByKey;
            public List<object[]> Rows;

            public object Get(object[] row, string column) => Columns.TryGetValue(column, out var i) ? row[i] : null;
        }

        private TableRows ReadTable(DBTable table, string keyColumn, XPClassInfo keyOwner, CriteriaOperator condition, SelectStatement select = null)
        {
            var result = dataLayer.SelectData(SelectAll(table, condition, select)).ResultSet[0];
            var rows = new TableRows
            {
                Table = table,
                Columns = table.Columns.Select((c, i) => (c.Name, i)).ToDictionary(p => p.Name, p => p.i, StringComparer.OrdinalIgnoreCase),
                Rows = result.Rows.Select(r => r.Values).ToList(),
                ByKey = new Dictionary<object, object[]>()
            };
            if (keyColumn != null)
            {
                foreach (var row in rows.Rows)
                {
                    var key = NormalizeKey(keyOwner, rows.Get(row, keyColumn));
                    if (key != null)
                    {
                        rows.ByKey[key] = row;
                    }
                }
            }

            return rows;
        }

        /// <summary>Reads the records of the class (and of the classes below it) and returns their objects in this session.</summary>
        internal List<object> LoadStoredObjects(XPClassInfo classInfo, bool selectDeleted, bool force, CriteriaOperator criteria = null)
        {
            return LoadStored(classInfo, null, selectDeleted, force, criteria);
        }

        internal object LoadStoredObjectByKey(XPClassInfo classInfo, object key, bool selectDeleted)
        {
            var root = classInfo.IdClass;
            if (root?.KeyProperty == null)
            {
                return null;
            }

            var condition = new BinaryOperator(new QueryOperand(root.KeyProperty.MappingField, "N0"), new OperandValue(key), BinaryOperatorType.Equal);
            return LoadStored(root, condition, selectDeleted, false).FirstOrDefault();
        }

        /// <summary>The stored objects; a SQL store reads only the rows that can fit <paramref name="criteria"/>.</summary>
        private List<object> LoadStored(XPClassInfo classInfo, CriteriaOperator rootCondition, bool selectDeleted, bool force, CriteriaOperator criteria = null)
        {
            ThrowIfDisposed();
            var result = new List<object>();
            var root = classInfo.IdClass;
            if (root == null || root.KeyProperty == null || dataLayer == null)
            {
                return result;
            }

            var hierarchy = HierarchyOf(classInfo).ToArray();
            EnsureSchema(hierarchy);
            var keyColumn = root.KeyProperty.MappingField;
            var select = DB.Helpers.ObjectQueryTranslator.Prepare(this, classInfo, criteria, selectDeleted);
            var rootRows = ReadTable(root.Table, keyColumn, root, rootCondition, select);
            var otherTables = new Dictionary<string, TableRows>(StringComparer.OrdinalIgnoreCase);
            TableRows RowsOf(XPClassInfo owner)
            {
                if (ReferenceEquals(owner, root))
                {
                    return rootRows;
                }

                if (!otherTables.TryGetValue(owner.TableName, out var rows))
                {
                    CriteriaOperator condition = null;
                    if (!ReferenceEquals(rootCondition, null) || select != null)
                    {
                        condition = new InOperator(new QueryOperand(keyColumn, "N0"), rootRows.ByKey.Keys.Select(k => new OperandValue(k)));
                    }

                    rows = ReadTable(owner.Table, keyColumn, root, condition);
                    otherTables[owner.TableName] = rows;
                }

                return rows;
            }

            var gcMember = root.GCRecordMember;
            var typeMember = root.ObjectTypeMember;
            foreach (var row in rootRows.Rows)
            {
                var key = NormalizeKey(root, rootRows.Get(row, keyColumn));
                if (key == null)
                {
                    continue;
                }

                if (!selectDeleted && gcMember != null && rootRows.Get(row, gcMember.MappingField) != null)
                {
                    continue;
                }

                var concrete = root;
                if (typeMember != null && rootRows.Get(row, typeMember.MappingField) is object oid)
                {
                    concrete = ResolveObjectType(Convert.ToInt32(oid)) ?? root;
                }

                if (!concrete.IsAssignableTo(classInfo))
                {
                    continue;
                }

                var mapKey = new ObjectKey(root, key);
                if (identityMap.TryGetValue(mapKey, out var existing))
                {
                    if (force && !objectsToSave.Contains(existing) && !objectsToDelete.Contains(existing))
                    {
                        ApplyStoredValues((PersistentBase)existing, concrete, key, row, RowsOf, true);
                    }

                    result.Add(existing);
                    continue;
                }

                if (concrete.IsAbstract)
                {
                    continue;
                }

                var obj = (PersistentBase)CreateObjectForLoading(concrete);
                identityMap[mapKey] = obj;
                ApplyStoredValues(obj, concrete, key, row, RowsOf, false);
                result.Add(obj);
            }

            return result;
        }

        private void ApplyStoredValues(PersistentBase obj, XPClassInfo concrete, object key, object[] rootRow, Func<XPClassInfo, TableRows> rowsOf, bool reload)
        {
            var root = concrete.IdClass;
            obj.BeginLoading();
            try
            {
                if (!reload)
                {
                    ((IXPObject)obj).OnLoading();
                }

                SetLoadedValue(obj, root.KeyProperty, key);
                foreach (var classInfo in concrete.PersistentChain)
                {
                    var owner = classInfo.TableOwner;
                    var rows = rowsOf(owner);
                    object[] row = ReferenceEquals(owner, root) ? rootRow : (rows.ByKey.TryGetValue(key, out var found) ? found : null);
                    if (row == null)
                    {
                        continue;
                    }

                    foreach (var member in classInfo.StoredOwnMembers)
                    {
                        if (member is ObjectTypeField)
                        {
                            var oid = rows.Get(row, member.MappingField);
                            member.SetValue(obj, oid == null ? null : GetObjectByKeyCore(dictionary.GetClassInfo(typeof(XPObjectType)), NormalizeKey(dictionary.GetClassInfo(typeof(XPObjectType)), oid), true, false));
                            continue;
                        }

                        var stored = rows.Get(row, member.MappingField);
                        SetLoadedValue(obj, member, ConvertFromStorage(member, stored));
                    }
                }

                if (!reload)
                {
                    ((IXPObject)obj).OnLoaded();
                    RaiseObjectEvent(ObjectLoaded, obj);
                }
            }
            finally
            {
                obj.EndLoading();
            }
        }

        private static void SetLoadedValue(PersistentBase obj, XPMemberInfo member, object value)
        {
            if (member.IsReadOnly)
            {
                return;
            }

            member.SetValue(obj, value);
        }

        /// <summary>Turns a stored value into the member's value: converter, referenced object, or a value of the member type.</summary>
        internal object ConvertFromStorage(XPMemberInfo member, object stored)
        {
            if (stored is DBNull)
            {
                stored = null;
            }

            var converter = member.Converter;
            if (converter != null)
            {
                return converter.ConvertFromStorageType(ValueConversion.ConvertTo(stored, converter.StorageType));
            }

            if (member.ReferenceType != null && !member.IsKey)
            {
                if (stored == null)
                {
                    return null;
                }

                var key = NormalizeKey(member.ReferenceType, stored);
                return key == null ? null : GetObjectByKeyCore(member.ReferenceType, key, true, false);
            }

            if (stored == null)
            {
                // A live record's GC record stays null (deleted objects are told by a value there).
                return member.MemberType != null && member.MemberType.IsValueType && Nullable.GetUnderlyingType(member.MemberType) == null && !(member is Metadata.Helpers.GCRecordField)
                    ? Activator.CreateInstance(member.MemberType)
                    : null;
            }

            return ValueConversion.ConvertTo(stored, member.MemberType);
        }

        /// <summary>Reads the stored values of the object again (its unsaved changes are lost).</summary>
        internal virtual void ReloadFromSource(object obj)
        {
            if (!(obj is PersistentBase persistent))
            {
                return;
            }

            var classInfo = persistent.ClassInfo;
            var root = classInfo.IdClass;
            var key = NormalizeKey(classInfo, classInfo.GetId(obj));
            if (root == null || key == null || IsNewObject(obj))
            {
                return;
            }

            EnsureSchema(HierarchyOf(classInfo).ToArray());
            var keyColumn = root.KeyProperty.MappingField;
            var condition = new BinaryOperator(new QueryOperand(keyColumn, "N0"), new OperandValue(key), BinaryOperatorType.Equal);
            var rootRows = ReadTable(root.Table, keyColumn, root, condition);
            if (!rootRows.ByKey.TryGetValue(key, out var row))
            {
                return;
            }

            var tables = new Dictionary<string, TableRows>(StringComparer.OrdinalIgnoreCase);
            TableRows RowsOf(XPClassInfo owner)
            {
                if (ReferenceEquals(owner, root))
                {
                    return rootRows;
                }

                if (!tables.TryGetValue(owner.TableName, out var rows))
                {
                    rows = ReadTable(owner.Table, keyColumn, root, condition);
                    tables[owner.TableName] = rows;
                }

                return rows;
            }

            ApplyStoredValues(persistent, classInfo, key, row, RowsOf, true);
        }

        /// <summary>Reads the stored values of the object again; its unsaved changes in this session are dropped.</summary>
        public void Reload(object theObject)
        {
            ThrowIfDisposed();
            objectsToSave.Remove(theObject);
            ReloadFromSource(theObject);
        }

        /// <summary>
        /// The forceAggregatesReload flag is ignored in this stub, which reloads only the object
        /// itself, unlike XPO, where true also reloads the object's aggregated objects from the
        /// data store.
        /// </summary>
        public void Reload(object theObject, bool forceAggregatesReload) => Reload(theObject);

        /// <summary>Reads the stored values of all loaded objects without unsaved changes again, one query per class hierarchy.</summary>
        internal void ReloadLoadedObjects()
        {
            var loaded = GetLoadedObjects().OfType<PersistentBase>().Where(o => !IsNewObject(o) && !objectsToSave.Contains(o)).ToList();
            if (this is NestedUnitOfWork)
            {
                loaded.ForEach(ReloadFromSource);
                return;
            }

            foreach (var hierarchy in loaded.GroupBy(o => o.ClassInfo.IdClass).Where(g => g.Key?.KeyProperty != null))
            {
                var keys = hierarchy.Select(o => NormalizeKey(o.ClassInfo, o.ClassInfo.GetId(o))).Where(k => k != null).Distinct().Select(k => new OperandValue(k));
                LoadStored(hierarchy.Key, new InOperator(new QueryOperand(hierarchy.Key.KeyProperty.MappingField, "N0"), keys), false, true);
            }
        }

        #region object types

        private XPClassInfo XPObjectTypeClassInfo => dictionary.GetClassInfo(typeof(XPObjectType));

        /// <summary>The class an ObjectType record (by OID) names.</summary>
        private XPClassInfo ResolveObjectType(int oid)
        {
            objectTypesByOid ??= new Dictionary<int, XPClassInfo>();
            if (objectTypesByOid.TryGetValue(oid, out var known))
            {
                return known;
            }

            var typeClass = XPObjectTypeClassInfo;
            EnsureSchema(typeClass);
            var rows = ReadTable(typeClass.Table, typeClass.KeyProperty.MappingField, typeClass, null);
            XPClassInfo result = null;
            foreach (var row in rows.Rows)
            {
                var rowOid = Convert.ToInt32(rows.Get(row, typeClass.KeyProperty.MappingField));
                var classInfo = dictionary.QueryClassInfo(rows.Get(row, nameof(XPObjectType.AssemblyName)) as string, rows.Get(row, nameof(XPObjectType.TypeName)) as string);
                if (classInfo != null)
                {
                    objectTypesByOid[rowOid] = classInfo;
                }

                if (rowOid == oid)
                {
                    result = classInfo;
                }
            }

            return result;
        }

        /// <summary>The OID of the ObjectType record of the class; the record is written when it is missing.</summary>
        internal int EnsureObjectTypeRecord(XPClassInfo classInfo)
        {
            var typeClass = XPObjectTypeClassInfo;
            EnsureSchema(typeClass);
            var condition = new BinaryOperator(new QueryOperand(nameof(XPObjectType.TypeName), "N0", DBColumnType.String), new OperandValue(classInfo.FullName), BinaryOperatorType.Equal);
            var rows = ReadTable(typeClass.Table, typeClass.KeyProperty.MappingField, typeClass, condition);
            if (rows.Rows.Count > 0)
            {
                var oid = Convert.ToInt32(rows.Get(rows.Rows[0], typeClass.KeyProperty.MappingField));
                (objectTypesByOid ??= new Dictionary<int, XPClassInfo>())[oid] = classInfo;
                return oid;
            }

            var insert = new InsertStatement(typeClass.Table, "N0")
            {
                IdentityParameter = new ParameterValue(0),
                IdentityColumn = typeClass.KeyProperty.MappingField,
                IdentityColumnType = DBColumnType.Int32
            };
            insert.Operands.Add(new QueryOperand(nameof(XPObjectType.TypeName), "N0", DBColumnType.String));
            insert.Parameters.Add(new OperandValue(classInfo.FullName));
            insert.Operands.Add(new QueryOperand(nameof(XPObjectType.AssemblyName), "N0", DBColumnType.String));
            insert.Parameters.Add(new OperandValue(classInfo.AssemblyName));
            var result = dataLayer.ModifyData(insert);
            var newOid = Convert.ToInt32(result.Identities.FirstOrDefault()?.Value ?? insert.IdentityParameter.Value);
            (objectTypesByOid ??= new Dictionary<int, XPClassInfo>())[newOid] = classInfo;
            return newOid;
        }

        /// <summary>The ObjectType record of the object's class, as an object of this session.</summary>
        public XPObjectType GetObjectType(object theObject)
        {
            return GetObjectType(GetClassInfo(theObject));
        }

        public XPObjectType GetObjectType(XPClassInfo classInfo)
        {
            var root = this;
            while (root.ParentSession != null)
            {
                root = root.ParentSession;
            }

            var oid = root.EnsureObjectTypeRecord(classInfo);
            return (XPObjectType)GetObjectByKey(XPObjectTypeClassInfo, oid);
        }

        /// <summary>Writes the ObjectType records of the classes that have none yet.</summary>
        public void CreateObjectTypeRecords(params XPClassInfo[] classInfos)
        {
            ThrowIfDisposed();
            var root = this;
            while (root.ParentSession != null)
            {
                root = root.ParentSession;
            }

            foreach (var classInfo in classInfos ?? Array.Empty<XPClassInfo>())
            {
                if (classInfo != null && classInfo.IsPersistent && classInfo.ClassType != typeof(XPObjectType))
                {
                    root.EnsureObjectTypeRecord(classInfo);
                }
            }
        }

        public void CreateObjectTypeRecords()
        {
            CreateObjectTypeRecords(dictionary.Classes.OfType<XPClassInfo>().ToArray());
        }

        #endregion
    }
}
