/*
 * Holds one reference found while cloning: the cloned object, the member that holds the reference,
 * and the object it points to. All three are set once in the constructor and exposed read-only.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.Xpo;

public class CloneObjectReferenceEntry
{
    private IXPSimpleObject clonedObject;
    private XPMemberInfo memberInfo;
    private IXPSimpleObject referencedObject;

    public CloneObjectReferenceEntry(IXPSimpleObject clonedObject, XPMemberInfo memberInfo,
        IXPSimpleObject referencedObject)
    {
        this.clonedObject = clonedObject;
        this.memberInfo = memberInfo;
        this.referencedObject = referencedObject;
    }

    public IXPSimpleObject ClonedObject => clonedObject;

    public XPMemberInfo MemberInfo => memberInfo;

    public IXPSimpleObject ReferencedObject => referencedObject;
}
