using System;
using System.Runtime.Serialization;

using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Výjimka generovaná, pokud je hodnota atributu SizeAttribute pro dané property
    /// překročena.
    /// </summary>
    [Serializable]
    [Obsolete("Tato třída je zastaralá a v další verzi ELRIVIO bude odstraněna. Použijte prosím raději třídu MaxPropertySizeValidationException.")]
    public class SizeAttributeValidationException : Exception
    {
        /// <summary>
        /// Informace o propertě, která není validní.
        /// </summary>
        public ElrivioMemberInfo MemberInfo { get; set; }

        /// <summary>
        /// Objekt kontrolovaný na validitu.
        /// </summary>
        public ElrivioBaseObject CheckedObject { get; set; }

        /// <summary>
        /// Maximální povolená velikost.
        /// </summary>
        public Int32 MaxSize { get; set; }

        /// <summary>
        /// Kontrolovaná velikost.
        /// </summary>
        public Int32 CheckedSize { get; set; }

        /// <summary>
        /// Hodnota, která nevyhovuje předepsané velikosti.
        /// </summary>
        public Object CheckedValue { get; set; }

        /// <summary>
        /// Vytvoří novou výjimku.
        /// </summary>
        public SizeAttributeValidationException()
        {
        }

        /// <summary>
        /// Vytvoří novou výjimku.
        /// </summary>
        public SizeAttributeValidationException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Vytvoří novou výjimku.
        /// </summary>
        public SizeAttributeValidationException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Vytvoří novou výjimku.
        /// </summary>
        protected SizeAttributeValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
