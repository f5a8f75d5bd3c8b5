/*
 * Holds the option container for one type and the two small item classes it creates. AddGrouping
 * and AddDataSource each build an item, append it to the matching list and return it, so the
 * caller can configure it further, for example by setting LocalizedNameFunction. Both lists only
 * grow, and no duplicate check is made.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.DMS
{
    public class DmsTypeOptions
    {
        public Type Type { get; }

        public List<DmsGrouping> Grouping { get; } = new List<DmsGrouping>();

        public List<DmsDataSource> DataSources { get; } = new List<DmsDataSource>();


        public DmsTypeOptions(Type type)
        {
            Type = type;
        }

        public DmsGrouping AddGrouping(Type sourceType, string path)
        {
            var result = new DmsGrouping(sourceType, path);
            Grouping.Add(result);
            return result;
        }

        /// <summary>
        /// isPrimary is only stored here. Nothing stops a type from having several primary data
        /// sources.
        /// </summary>
        public DmsDataSource AddDataSource(string name, string path, bool isPrimary = false)
        {
            var dataSource = new DmsDataSource(name, path, isPrimary);
            DataSources.Add(dataSource);
            return dataSource;
        }
    }

    public class DmsDataSource
    {
        public bool IsPrimary { get; }
        public string Name { get; }
        public Func<string> LocalizedNameFunction { get; set; }
        public string Path { get; }

        public DmsDataSource(string name, string path, bool isPrimary = false)
        {
            Name = name;
            Path = path;
            IsPrimary = isPrimary;
        }

        public string GetCaption()
        {
            // LocalizedNameFunction wins when it is set and returns non-null. If it is unset or
            // returns null, the caption falls back to Name.
            return LocalizedNameFunction?.Invoke() ?? Name;
        }
    }

    public class DmsGrouping
    {
        public Type SourceType { get; }

        public string Path { get; }

        public DmsGrouping(Type sourceType, string path)
        {
            SourceType = sourceType;
            Path = path;
        }
    }

}
