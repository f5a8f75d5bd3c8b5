/*
 * Class attribute, not inherited, that gives a type a fixed Guid parsed from a string at
 * construction. Null or empty text throws ArgumentException, as does text that Guid.TryParse
 * rejects and a value that parses to Guid.Empty, so Id is never Guid.Empty.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TypeIdAttribute : Attribute
    {
        public Guid Id { get; }
        public TypeIdAttribute(string guid)
        {
            if (String.IsNullOrEmpty(guid))
            {
                throw new System.ArgumentException("Argument 'guid' cannot be empty!");
            }
            Guid idGuid;
            if (!Guid.TryParse(guid, out idGuid))
            {
                throw new System.ArgumentException("Argument 'guid' is not valid System.Guid! Value: " + guid);
            }
            if (idGuid == Guid.Empty)
            {
                throw new System.ArgumentException("Argument 'guid' cannot be empty Guid! Value: " + guid);
            }
            Id = idGuid;
        }
    }
}
