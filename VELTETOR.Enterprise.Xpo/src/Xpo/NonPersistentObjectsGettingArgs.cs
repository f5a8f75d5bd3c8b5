/*
 * Request passed to NonPersistentObjectsGetting handlers: they read the type and object space and
 * set Objects, and each item must be a BaseNonPersistentClass.
 */
using System.Collections;

namespace VELTETOR.Enterprise.Xpo
{
    public class NonPersistentObjectsGettingArgs
    {
        public ElrivioTypeInfo TypeInfo { get; }
        public IElrivioObjectSpace ObjectSpace { get; }
        public IEnumerable Objects { get; set; }
        public NonPersistentObjectsGettingArgs(IElrivioObjectSpace objectSpace, ElrivioTypeInfo typeInfo)
        {
            ObjectSpace = objectSpace;
            TypeInfo = typeInfo;
        }
    }
}
