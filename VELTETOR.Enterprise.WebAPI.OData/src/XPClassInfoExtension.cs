using System.Collections.Generic;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Helpers over XPO class metadata.
    /// </summary>
    public static class XPClassInfoExtension
    {
        /// <summary>
        /// The persistent classes from the given class up through its base classes, the given class first; a
        /// class deeper in a hierarchy yields more of them.
        /// </summary>
        public static IEnumerable<XPClassInfo> GetAllPersistentClassesInHierarchy(this XPClassInfo classInfo)
        {
            for (var current = classInfo; current != null; current = current.BaseClass)
            {
                if (current.IsPersistent)
                    yield return current;
            }
        }
    }
}
