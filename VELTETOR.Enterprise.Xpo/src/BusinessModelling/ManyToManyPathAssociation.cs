/*
 * Holds the two members describing one side of a many-to-many path step through intermediate
 * objects.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public class ManyToManyPathAssociation
    {
        public ElrivioMemberInfo OneToManyCollectionMember { get; set; }
        public ElrivioMemberInfo IntermediateReferenceMember { get; set; }
    }
}
