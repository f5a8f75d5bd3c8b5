using System;
using System.Collections.Generic;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Text dumps of persistent objects that show only their persistent members.
    /// </summary>
    public static class PersistentObjectDumperExtension
    {
        /// <summary>
        /// Dumps the object's persistent members, as known to the dictionary, and follows references
        /// down to the given level (0 = the object itself only).
        /// </summary>
        public static string DumpObjectToString(this object obj, XPDictionary dictionary, int level = 0, bool isExpandCollectionItemsEnabled = false, Type maxInheritanceType = null, bool isForeachCollectionsEnabled = true)
        {
            var dumper = new PersistentObjectDumper { XPDictionary = dictionary };
            return dumper.Dump(obj: obj, prefix: string.Empty, currLvl: 0, maxLvl: level, dumpedObjects: new List<object>(), isExpandCollectionItemsEnabled, maxInheritanceType: maxInheritanceType, isForeachCollectionsEnabled: isForeachCollectionsEnabled);
        }
    }
}
