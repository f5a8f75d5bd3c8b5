/*
 * Keeps per-type DMS options in a dictionary keyed by CLR type and collects their data sources and
 * groupings along a type's inheritance chain. Callers use FindOrCreateTypeOptions to get the entry
 * for a type and register items on it. GetDataSources and GetGrouping then read the same
 * dictionary, starting at the given type info and climbing through parents. A type with no entry
 * in the dictionary adds nothing to the result.
 */
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.DMS
{
    public class DmsRuntimeOptions
    {
        private readonly Dictionary<Type, DmsTypeOptions> _typeOptions = new Dictionary<Type, DmsTypeOptions>();

        public IReadOnlyDictionary<Type, DmsTypeOptions> TypeOptions => _typeOptions;

        /// <summary>
        /// Repeated calls for one type return the same instance, so items registered through it add
        /// up rather than replace each other.
        /// </summary>
        public DmsTypeOptions FindOrCreateTypeOptions(Type type)
        {
            if (!_typeOptions.TryGetValue(type, out var value))
            {
                value = new DmsTypeOptions(type);
                _typeOptions[type] = value;
            }
            return value;
        }

        /// <summary>
        /// Walks from the given type up through its ElrivioBaseObject ancestors and stops before
        /// ElrivioBaseObject itself. The entries of the most derived type come first.
        /// </summary>
        public List<DmsDataSource> GetDataSources(ElrivioTypeInfo typeInfo, bool recursive = true)
        {
            var result = new List<DmsDataSource>();
            do
            {
                if (_typeOptions.TryGetValue(typeInfo.Type, out var value))
                {
                    result.AddRange(value.DataSources);
                }
                // The walk moves to the parent only when recursive is true and the parent is an
                // ElrivioBaseObject type other than ElrivioBaseObject itself. Otherwise typeInfo
                // becomes null and the loop ends. With recursive false, only the starting type is
                // read. The starting typeInfo must not be null, because its Type is read before
                // any check.
                typeInfo = typeInfo.Parent?.IsElrivioBaseObject == true && typeInfo.Parent.Type != typeof(ElrivioBaseObject) && recursive ? typeInfo.Parent : null;
            } while (typeInfo != null);
            return result;
        }

        /// <summary>
        /// Uses the same upward walk and stop rule as GetDataSources, but collects groupings.
        /// Entries of the most derived type come first.
        /// </summary>
        public List<DmsGrouping> GetGrouping(ElrivioTypeInfo typeInfo, bool recursive = true)
        {
            var result = new List<DmsGrouping>();
            do
            {
                if (_typeOptions.TryGetValue(typeInfo.Type, out var value))
                {
                    result.AddRange(value.Grouping);
                }
                typeInfo = typeInfo.Parent?.IsElrivioBaseObject == true && typeInfo.Parent.Type != typeof(ElrivioBaseObject) && recursive ? typeInfo.Parent : null;
            } while (typeInfo != null);
            return result;
        }
    }
}
