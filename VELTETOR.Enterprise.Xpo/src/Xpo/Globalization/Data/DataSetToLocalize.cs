/*
 * Holds localizable records in three levels: types keyed by full name, objects keyed by
 * IdOriginal, and members keyed by name. FindOrCreateObjectType adds a type only when the lookup
 * by FullName misses. AddFrom merges another set into this one by walking its types, objects and
 * members and writing a copy of each member here.
 */
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xpo.Globalization.Data
{
    public class DataSetToLocalize
    {
        /// <summary>
        /// Keyed by ElrivioTypeInfo.FullName, which every lookup and insert in this class uses, so
        /// two type infos with the same FullName share one entry.
        /// </summary>
        public Dictionary<string, ObjectTypesToLokalize> ObjectsTypesToLocalize { get; }

        public DataSetToLocalize()
        {
            ObjectsTypesToLocalize = new Dictionary<string, ObjectTypesToLokalize>();
        }

        public ObjectTypesToLokalize FindObjectType(ElrivioTypeInfo typeInfo)
        {
            if (ObjectsTypesToLocalize.TryGetValue(typeInfo.FullName, out var type))
            {
                return type;
            }
            return null;
        }
        public ObjectTypesToLokalize FindOrCreateObjectType(ElrivioTypeInfo typeInfo)
        {
            var type = FindObjectType(typeInfo);
            if (type == null)
            {
                type = new ObjectTypesToLokalize(typeInfo);
                ObjectsTypesToLocalize[typeInfo.FullName] = type;
            }
            return type;
        }


        /// <summary>
        /// Types and objects are created only when the first member is met, so a source type or
        /// object with no members leaves no empty entry here. A member whose name is already
        /// present is replaced by the source value.
        /// </summary>
        public void AddFrom(DataSetToLocalize dataSet)
        {

            foreach (var type in dataSet.ObjectsTypesToLocalize.Values.ToArray())
            {
                ObjectTypesToLokalize sourceType = null;
                foreach (var obj in type.ObjectsToLocalize.Values.ToArray())
                {
                    ObjectToLocalize sourceObj = null;
                    foreach (var mem in obj.MembersToLocalize.Values.ToArray())
                    {
                        if(sourceType == null)
                        {
                            sourceType = FindOrCreateObjectType(type.TypeInfo);
                        }
                        if (sourceObj == null)
                        {
                            sourceObj = sourceType.FindOrCreateObjectToLocalize(obj.IdOriginal);
                        }
                        var copy = new MemberToLocalize(mem.ElrivioMemberInfo, mem.Value);
                        sourceObj.MembersToLocalize[mem.ElrivioMemberInfo.Name] = copy;
                        sourceObj.AddMember(mem.ElrivioMemberInfo, mem.Value);

                    }
                }
            }
        }
    }
}
