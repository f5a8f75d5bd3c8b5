/*
 * Unit of work nested in a parent IElrivioUnitOfWork, also exposing the DevExpress
 * NestedUnitOfWork. Its members map objects between the parent and nested sessions in both
 * directions, and list objects of a type across both sessions, optionally including deleted ones.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Vnořený <see cref="IElrivioUnitOfWork"/>.
    /// </summary>
    public interface IElrivioNestedUnitOfWork : IElrivioUnitOfWork
    {
        IElrivioUnitOfWork ParentUnitOfWork { get; }

        NestedUnitOfWork NestedUnitOfWork { get; }

        T GetNestedObject<T>(T obj);

        object GetNestedObject(object obj);

        object[] GetNestedObjects(params object[] parentObjects);

        T GetParentObject<T>(T obj);

        object GetParentObject(object obj);

        IEnumerable<ElrivioBaseObject> GetObjectsFromSessionIncludingParent(Type objectType, bool includeDeletedObjects);
    }
}
