using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    /// <summary>
    /// Atribut, ktery nam umozni oznacit klice, ktere lze pouzit k dohledani a importu
    /// dat v opakovanych importech.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ImportPropertyAttribute : Attribute
    {
        /// <summary>
        /// The property is named by string only, so renaming the target property does not update
        /// it.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// A null or whitespace name is rejected, so PropertyName is never blank.
        /// </summary>
        public ImportPropertyAttribute(string propertyName)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(propertyName, nameof(propertyName));
            PropertyName = propertyName;
        }

    }
}
