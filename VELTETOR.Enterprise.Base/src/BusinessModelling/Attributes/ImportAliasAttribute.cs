/*
 * Class attribute holding one alias string, set once in the constructor. A class can carry only
 * one.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ImportAliasAttribute : Attribute
    {
        public string Alias { get; }

        public ImportAliasAttribute(string alias)
        {
            Alias = alias;
        }
    }
}
