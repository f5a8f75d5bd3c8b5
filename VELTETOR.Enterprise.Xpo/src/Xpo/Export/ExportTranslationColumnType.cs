using System;

namespace VELTETOR.Enterprise.Xpo.Export
{
    public enum ExportTranslationColumnType
    {
        /// <summary>
        /// Zero, so an unset column gets no translation.
        /// </summary>
        NoTranslation = 0,

        /// <summary>
        /// Later members number on implicitly, so reordering changes their values.
        /// </summary>
        Boolean,

        Type,

        BusinessModelType,

        Enum,

        /// <summary>
        /// References that need to be translated through the original object.
        /// </summary>
        Object
    }
}
