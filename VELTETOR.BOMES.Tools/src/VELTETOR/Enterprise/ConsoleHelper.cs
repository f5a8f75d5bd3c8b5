/*
 * Resolves a user-supplied identifier to a persistent object by trying, in order, a Guid, an
 * integer key, Code, IdOriginal and Name. Each later step runs only while nothing live has been
 * found, and only when T implements the matching interface. The result of the last lookup that ran
 * is returned, so it can be null.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using System;
using System.Linq;

namespace VELTETOR.Enterprise;

public static class ConsoleHelper
{
    public static T FindObjectByIdentifier<T>(this IElrivioSession session, string simulationIdentifier) where T : ElrivioBaseObject, IGuidIdentifiedObject
    {
        T? foundObject = default;

        if (Guid.TryParse(simulationIdentifier, out Guid simulationGuid))
        {
            // SingleOrDefault throws if more than one object has this Guid.
            foundObject = new XPQuery<T>(session.Session).SingleOrDefault(i => i.Guid == simulationGuid);
        }

        // A deleted object found by Guid does not stop the search, because the following steps
        // check IsNullOrDeleted.
        if (foundObject.IsNullOrDeleted() && int.TryParse(simulationIdentifier, out int simulationIndex))
        {
            foundObject = session.GetObjectByKey<T>(simulationIndex);
        }

        if (foundObject.IsNullOrDeleted() && typeof(ICodeIdentifiedObject).IsAssignableFrom(typeof(T)))
        {
            // The Code criterion compares the raw string, so a numeric text that missed as a key
            // is still tried as a code.
            foundObject = (T)session.FindObject(typeof(T), new BinaryOperator(nameof(ICodeIdentifiedObject.Code), simulationIdentifier));
        }

        if (foundObject.IsNullOrDeleted() && typeof(IIdOriginalSupported).IsAssignableFrom(typeof(T)))
        {
            foundObject = new XPQuery<T>(session.Session).FirstOrDefault(i => ((IIdOriginalSupported)i).IdOriginal == simulationIdentifier);
        }

        if (foundObject.IsNullOrDeleted() && typeof(INamedObject).IsAssignableFrom(typeof(T)))
        {
            var nameMemberInfo = XpoCache.FindTypeInfo(typeof(T)).FindMember(nameof(INamedObject.Name));

            if (nameMemberInfo is not null)
            {
                // Name is queried only when it is stored or is a persistent alias; otherwise this
                // step is skipped and the earlier result stands.
                if (nameMemberInfo.IsPersistent || nameMemberInfo.IsPersistentAlias == true)
                {
                    foundObject = (T)session.FindObject(typeof(T), new BinaryOperator(nameof(INamedObject.Name), simulationIdentifier));
                }
            }
        }

        return foundObject;
    }
}
