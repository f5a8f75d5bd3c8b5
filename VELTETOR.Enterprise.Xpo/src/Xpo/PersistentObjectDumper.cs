/*
 * Limits object dumping to properties that the assigned XPO dictionary maps as persistent members.
 */
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils.Text;
using System;

namespace VELTETOR.Enterprise.Xpo
{
    public class PersistentObjectDumper : ObjectDumper
    {
        public XPDictionary XPDictionary { get; set; }

        public PersistentObjectDumper()
        {
        }

        protected override bool IsProcessedPropertyAllowed(System.Reflection.PropertyInfo property, Type objectType)
        {
            bool retVal = false;
            // With no dictionary, an unknown class or a member that is not found, the property is
            // left out of the dump.
            if (XPDictionary != null)
            {
                XPClassInfo classInfo = XPDictionary.QueryClassInfo(objectType);
                if (classInfo != null)
                {
                    XPMemberInfo memberInfo = classInfo.FindMember(property.Name);
                    if (memberInfo != null)
                    {
                        retVal = memberInfo.IsPersistent;
                    }
                }
            }

            return retVal;
        }
    }
}
