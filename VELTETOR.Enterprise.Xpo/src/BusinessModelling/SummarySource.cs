/*
 * Turns a dotted member path such as 'Worklogs.HoursSpent', read from an owner type, into resolved
 * path items and then into the two criteria paths a summary needs. Parse splits the text, and
 * ConvertPathToMemberInfo walks it type by type, classifying each hop as a reference, an
 * info-extender link, a collection, a many-to-many collection or the final property. GetPath later
 * walks those items backwards to build the path from the summarized objects back to the owner's
 * Id, and the path to the summed property. It caches the result in PathToOwner. Parse is the only
 * place that calls the private constructor, so MemberPath is set before GetPath can run.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;

public class SummarySource
{
    /// <summary>
    /// One item per path segment in written order; the last item is the property being summarized.
    /// </summary>
    public List<SummaryPathItem> MemberPath { get; private set; }

    /// <summary>
    /// Filled by the first GetPath call; later calls return the same instance.
    /// </summary>
    private SummaryPath PathToOwner { get; set; }
    
    private string OriginalPath { get; set; }

    private SummarySource() { }

    /// <summary>
    /// Validates both arguments, then resolves every segment against the owner's type information;
    /// any unresolvable hop throws from ConvertPathToMemberInfo.
    /// </summary>
    public static SummarySource Parse(ElrivioTypeInfo owner, string path)
    {
        ElrivioArgumentException.ThrowIfNull(owner, nameof(owner));
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(path, nameof(path));
        
        var result = new SummarySource() {OriginalPath = path};
        // Split always returns at least one element, so this check really catches an empty first
        // segment such as '.HoursSpent'.
        var propertySplit = path.Split('.');
        if (propertySplit.Length == 0 || string.IsNullOrWhiteSpace(propertySplit[0]))
            throw new InvalidOperationException("Property for calculation source must be path! For example 'Worklogs.HoursSpent'");

        result.MemberPath = ConvertPathToMemberInfo(owner, propertySplit);
        return result;
    }
    
    
    private static List<SummaryPathItem> ConvertPathToMemberInfo(ElrivioTypeInfo owner, string[] stringPath)
    {
        // Advances to the target type after each reference or collection hop; a plain property
        // segment leaves it where it is.
        ElrivioTypeInfo currentLocation = owner;
        var result = new List<SummaryPathItem>();
        for (int i = 0; i < stringPath.Length; i++)
        {
            ElrivioMemberInfo memberInfo = currentLocation.FindMember(stringPath[i], true);
            var summaryPathItem = new SummaryPathItem()
            {
                Original = memberInfo,
            };
            result.Add(summaryPathItem);
            // Reference hop: the target type becomes the item's Owner.
            if (memberInfo.MemberTypeInfo != null)
            {
                summaryPathItem.Owner = memberInfo.MemberTypeInfo;
                // Leaving an info extender: the reference must lead to its InfoExtenderOwner, and
                // the other end of that association is kept as AssociatedMember for walking back.
                if (currentLocation.IsInfoExtender)
                {
                    if (!memberInfo.MemberTypeInfo.IsInfoExtenderOwner)
                    {
                        throw new InvalidOperationException("If last is InfoExtender then member.MemberTypeInfo must aldo be a InfoExtenderOwner!");
                    }
                    var infoExtenderOwnerMemberInfo = memberInfo.AssociatedMemberInfo;
                    summaryPathItem.PathType = SummaryPathType.InfoExtenderToOwner;
                    summaryPathItem.AssociatedMember = infoExtenderOwnerMemberInfo;
                }
                else if (summaryPathItem.Owner.IsInfoExtender)
                {
                    // Entering an info extender from an ordinary type: the extender type must
                    // expose its owner link, which becomes AssociatedMember. A reference that is
                    // neither case keeps the default PathType and no AssociatedMember.
                    var infoExtenderOwnerMemberInfo = summaryPathItem.Owner.FindInfoExtenderOwner();
                    summaryPathItem.PathType = SummaryPathType.OwnerToInfoExtender;
                    summaryPathItem.AssociatedMember = infoExtenderOwnerMemberInfo;
                    if (infoExtenderOwnerMemberInfo == null)
                    {
                        throw new InvalidOperationException($"Info extender class {summaryPathItem.Owner.FullName} does not have a info extender owner (InfoExtenderOwner attribute on association)! Info extender must be Aggregated and marked with ELRIVIO::InfoExtender tag in EAP!");
                    }
                }

                currentLocation = memberInfo.MemberTypeInfo;
            }
            else if (memberInfo.ListElementTypeInfo != null)
            {
                // Collection hop: the element type becomes the Owner, and the association's
                // back-reference is the default way back toward the owner.
                summaryPathItem.Owner = memberInfo.ListElementTypeInfo;
                summaryPathItem.IsCollection = true;
                summaryPathItem.PathType = SummaryPathType.Association;
                summaryPathItem.AssociatedMember = memberInfo.AssociatedMemberInfo;
                var attribute = memberInfo.FindAttribute<ManyToManyAliasAttribute>();
                // With ManyToManyAlias the collection is resolved through a named one-to-many
                // collection on the same type and a named reference on that collection's element
                // (intermediate) type; missing names throw.
                if (attribute != null)
                {
                    summaryPathItem.PathType = SummaryPathType.ManyToManyAssociation;
                    var origOneToManyMemberInfo = memberInfo.Owner.FindMember(attribute.OneToManyCollectionName, false);
                    if (origOneToManyMemberInfo == null)
                    {
                        throw new InvalidOperationException($"Type '{memberInfo.Owner.Type}' doesn't have collection '{attribute.OneToManyCollectionName}' from ManyToManyAlias attribute.");
                    }

                    var origIntermediateReference = origOneToManyMemberInfo.ListElementTypeInfo.FindMember(attribute.ReferenceInTheIntermediateTableName, false);
                    if (origIntermediateReference == null)
                    {
                        throw new InvalidOperationException($"Intermediate type '{origOneToManyMemberInfo.ListElementTypeInfo.Type}' doesn't have reference member '{attribute.ReferenceInTheIntermediateTableName}'");
                    }
                    
                    summaryPathItem.OriginalManyToManyMember = new ManyToManyPathAssociation()
                    {
                        OneToManyCollectionMember = origOneToManyMemberInfo,
                        IntermediateReferenceMember = origIntermediateReference
                    };

                    // The far side is built from the same intermediate type, using the name of the
                    // one-to-many collection's back-reference and the associated member of the
                    // intermediate reference; GetPathFromMember reads this pair.
                    var otherReferenceName = origOneToManyMemberInfo.AssociatedMemberInfo.Name;
                    var otherOneToManyCollectionMemberInfo =
                            origOneToManyMemberInfo.ListElementTypeInfo.FindMember(otherReferenceName, false);
                    var otherIntermediateReference =
                        origOneToManyMemberInfo.ListElementTypeInfo.FindMember(origIntermediateReference.Name, false)
                            .AssociatedMemberInfo;
                    summaryPathItem.AssociatedManyToManyMember = new ManyToManyPathAssociation()
                    {
                        OneToManyCollectionMember = otherIntermediateReference,
                        IntermediateReferenceMember = otherOneToManyCollectionMemberInfo
                    };
                }
                else if (summaryPathItem.AssociatedMember == null)
                {
                    throw new InvalidOperationException($"Member [{memberInfo.Owner.Type.Name}.{memberInfo.Name}] must have AssociatedMember or ManyToManyAliasAttribute!");
                }
                currentLocation = memberInfo.ListElementTypeInfo;
            }
            else
            {
                // Property segment: its Owner is the type reached so far.
                summaryPathItem.Owner = currentLocation; // property  OR js attribute
                summaryPathItem.PathType = SummaryPathType.Property;
            }
        }
        return result;
    }

    internal SummaryPathItem GetPropertyMemberInfo()
    {
        // Parse guarantees at least one item, so the index is never negative.
        return this.MemberPath[this.MemberPath.Count - 1];
    }

    public SummaryPath GetPath()
    {
        if (PathToOwner == null)
        {
            // ownerPath collects the hops from the summarized objects back to the owner;
            // collectionPath collects the hops from the many-to-many intermediate type toward the
            // property.
            SummaryPath result = new SummaryPath();
            List<string> ownerPath = new List<string>();
            List<string> collectionPath = new List<string>();
            bool hasAssociationManyToMany = MemberPath.Any(x => x.AssociatedManyToManyMember != null);
            // Without any many-to-many hop every item goes to ownerPath; otherwise items go to
            // collectionPath until the many-to-many hop is met in the backward walk.
            bool hasManyToManyLinkProcessed = !hasAssociationManyToMany;
            SummaryPathResultItem prevPath = null;
            var propertyName = MemberPath[MemberPath.Count - 1].Original.Name;
            //we don't want to add last one, it's the property we want to load
            for (int i = MemberPath.Count - 2; i >= 0; i--)
            {
                var member = MemberPath[i];
                SummaryPathItem prevMember = null;
                // The first item has no predecessor, so no upcast can be computed for it.
                if (i > 0)
                {
                    prevMember = MemberPath[i - 1];
                }

                SummaryPathResultItem item = this.GetPathFromMember(member, prevMember, hasManyToManyLinkProcessed);
                if (hasAssociationManyToMany && !hasManyToManyLinkProcessed && item.ManyToManyName == null)
                {
                    if (item.MemberName != null)
                    {
                        // The cast computed on the previous iteration (one hop deeper) is put in
                        // front of this hop's name.
                        if (prevPath != null && !string.IsNullOrWhiteSpace(prevPath.Upcasting))
                        {
                            collectionPath.Add(prevPath.Upcasting + item.MemberName);
                        }
                        else
                        {
                            collectionPath.Add(item.MemberName);
                        }
                    }
                }
                else
                {
                    if (item.MemberName != null)
                    {
                        if (prevPath != null && !string.IsNullOrWhiteSpace(prevPath.Upcasting))
                        {
                            ownerPath.Add(prevPath.Upcasting + item.MemberName);
                        }
                        else
                        {
                            ownerPath.Add(item.MemberName);
                        }
                    }
                }

                // The many-to-many hop itself sends its intermediate reference name to ownerPath
                // and the collection's back-reference name to collectionPath, records the
                // intermediate type and switches later items to ownerPath.
                if (item.ManyToManyName != null)
                {
                    hasManyToManyLinkProcessed = true;
                    result.ManyToManyType = member.AssociatedManyToManyMember.OneToManyCollectionMember.ListElementTypeInfo.Type;
                    collectionPath.Add(item.ManyToManyName);
                }
                prevPath = item;
            }

            // collectionPath was filled deepest hop first, so reversing puts the many-to-many name
            // first and the property last. Example with no many-to-many, owner Project and
            // 'Worklogs.HoursSpent' whose back-reference is named Project: ownerPath becomes
            // 'Project.Id' and SummaryPropertyName becomes 'HoursSpent'.
            collectionPath.Reverse();
            
            collectionPath.Add(propertyName);
            ownerPath.Add("Id");
            
            
            
            result.OwnerPropertyName = string.Join(".", ownerPath);
            result.SummaryPropertyName = string.Join(".", collectionPath);

            PathToOwner = result;
        }

        return PathToOwner;
    }

    /// <summary>
    /// Produces the name used to cross one hop, plus an optional upcast for the next hop toward the
    /// owner.
    /// </summary>
    private SummaryPathResultItem GetPathFromMember(SummaryPathItem member, SummaryPathItem previousMember, bool hasManyToManyLinkProcessed)
    {
        SummaryPathResultItem result = new SummaryPathResultItem();
        if (member.AssociatedMember != null)
        {
            if (previousMember != null && previousMember.AssociatedMember != null)
            {
                // When the predecessor's associated type is a proper subtype of this hop's,
                // '<SubType>' is emitted so the criteria path can reach members of the subtype.
                if (previousMember.AssociatedMember.MemberTypeInfo.Type != member.AssociatedMember.MemberTypeInfo.Type &&
                    member.AssociatedMember.MemberTypeInfo.Type.IsAssignableFrom(previousMember.AssociatedMember.MemberTypeInfo.Type))
                {
                    result.Upcasting = "<" + previousMember.AssociatedMember.MemberTypeInfo.Type.Name + ">";
                }
            }
            // Before the many-to-many hop is reached the walk runs toward the property, so the
            // associated member's own partner is named instead of the back-reference.
            if (!hasManyToManyLinkProcessed)
            {
                result.MemberName = member.AssociatedMember.AssociatedMemberInfo.Name;
            }
            else
            {
                result.MemberName = member.AssociatedMember.Name;
            }
        }
        else
        {
            // Only many-to-many items reach here, because the other branches in
            // ConvertPathToMemberInfo that feed GetPath set AssociatedMember.
            result.MemberName = member.AssociatedManyToManyMember.IntermediateReferenceMember.Name;
            result.ManyToManyName = member.AssociatedManyToManyMember.OneToManyCollectionMember.AssociatedMemberInfo.Name;
        }

        return result;
    }

    public Type GetPropertyOwnerType()
    {
        // For a property segment this is the type holding the property, since
        // ConvertPathToMemberInfo gave it the type reached before it.
        return this.MemberPath[this.MemberPath.Count - 1].Owner.Type;
    }
}
