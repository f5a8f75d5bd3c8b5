using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Deep copy of a persistent object graph into the session of the source. Persistent values are copied;
/// aggregated references and aggregated collections are cloned with their objects; many-to-many collections
/// get the same objects; other one-to-many collections stay with the source. Keys, service fields and members
/// marked non-cloneable (by <see cref="NonCloneableAttribute"/> or the model's NonCloneable flag) are left out.
/// A reference to an object cloned in the same run points at its clone. Each clone that implements
/// <see cref="IAfterCloningCustomization"/> is customized once its graph is cloned.
/// </summary>
public class XpoCloner : ICloner
{
    private readonly Dictionary<object, object> clonedObjects = new();
    private readonly List<CloneObjectReferenceEntry> references = new();
    private readonly List<(ElrivioBaseObject Clone, ElrivioBaseObject Source)> customizations = new();

    /// <summary>A clone of the object of its own type.</summary>
    public T Clone<T>(T source) where T : class
    {
        return (T)CloneTo(source, source.GetType());
    }

    /// <summary>
    /// A clone of the object as an object of the target type: the members of the target type are taken from the
    /// members of the source with the same names.
    /// </summary>
    public object CloneTo(object source, Type targetType)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(targetType);
        var clone = CloneCore((IXPSimpleObject)source, targetType);
        foreach (var entry in references)
        {
            var referenced = clonedObjects.TryGetValue(entry.ReferencedObject, out var referencedClone) ? referencedClone : entry.ReferencedObject;
            entry.MemberInfo.SetValue(entry.ClonedObject, referenced);
        }

        references.Clear();
        var toCustomize = customizations.ToArray();
        customizations.Clear();
        foreach (var (cloned, from) in toCustomize)
        {
            ((IAfterCloningCustomization)cloned).CustomizeAfterCloning(from);
        }

        return clone;
    }

    private IXPSimpleObject CloneCore(IXPSimpleObject source, Type targetType)
    {
        if (clonedObjects.TryGetValue(source, out var existing))
        {
            return (IXPSimpleObject)existing;
        }

        var session = source.Session;
        var sourceClassInfo = session.GetClassInfo(source.GetType());
        var targetClassInfo = session.GetClassInfo(targetType);
        var clone = (IXPSimpleObject)targetClassInfo.CreateNewObject(session);
        clonedObjects[source] = clone;

        foreach (var targetMember in targetClassInfo.Members)
        {
            var sourceMember = sourceClassInfo.FindMember(targetMember.Name);
            if (sourceMember == null || !IsCloneable(clone, targetMember))
            {
                continue;
            }

            if (targetMember.IsCollection)
            {
                CloneCollection(source, clone, sourceMember, targetMember);
            }
            else if (targetMember.IsPersistent && !targetMember.IsReadOnly)
            {
                var value = sourceMember.GetValue(source);
                if (value is IXPSimpleObject referenced && targetMember.ReferenceType != null)
                {
                    if (targetMember.IsAggregated)
                    {
                        targetMember.SetValue(clone, CloneCore(referenced, referenced.GetType()));
                    }
                    else
                    {
                        references.Add(new CloneObjectReferenceEntry(clone, targetMember, referenced));
                    }
                }
                else
                {
                    targetMember.SetValue(clone, value);
                }
            }
        }

        if (clone is IAfterCloningCustomization && clone is ElrivioBaseObject elrivioClone && source is ElrivioBaseObject elrivioSource)
        {
            customizations.Add((elrivioClone, elrivioSource));
        }

        return clone;
    }

    private void CloneCollection(IXPSimpleObject source, IXPSimpleObject clone, XPMemberInfo sourceMember, XPMemberInfo targetMember)
    {
        if (!targetMember.IsAssociationList || !(sourceMember.GetValue(source) is XPBaseCollection sourceCollection) || !(targetMember.GetValue(clone) is XPBaseCollection targetCollection))
        {
            return;
        }

        if (targetMember.IsAggregated)
        {
            foreach (IXPSimpleObject item in sourceCollection.Cast<IXPSimpleObject>().ToArray())
            {
                targetCollection.Add(CloneCore(item, item.GetType()));
            }
        }
        else if (targetMember.IsManyToMany)
        {
            foreach (var item in sourceCollection.Cast<object>().ToArray())
            {
                targetCollection.Add(clonedObjects.TryGetValue(item, out var itemClone) ? itemClone : item);
            }
        }
    }

    private static bool IsCloneable(IXPSimpleObject clone, XPMemberInfo member)
    {
        if (member.IsKey || member.IsService || member.IsAliased || member.HasAttribute(typeof(NonCloneableAttribute)))
        {
            return false;
        }

        return !(clone is ElrivioBaseObject elrivioObject && elrivioObject.TypeInfo?.FindMember(member.Name)?.XpoProperty?.IsNonCloneable() == true);
    }
}
