/*
 * Looks up BusinessModelType entries by CLR type, full name or int key, lists them all, and clears
 * its cache.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo
{
    public interface IBusinessModelTypeRepository
    {
        BusinessModelType GetType(Type type, bool throwExceptionIfNotFound);
        BusinessModelType GetType(string fullName, bool throwExceptionIfNotFound);
        BusinessModelType GetType(int key);

        IEnumerable<BusinessModelType> GetAll();

        void ClearCache();
    }
}
