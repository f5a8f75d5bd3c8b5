using System;

namespace VELTETOR.Enterprise.Xpo.Export
{
    public enum ExportColumnGroupInterval
    {
        /// <summary>
        /// Zero, so an unset interval falls here.
        /// </summary>
        Default = 0,

        #region Default Grouping
        Value = 1,
        #endregion

        #region Date Grouping
        /// <summary>
        /// Members after Value number on implicitly from 2, so reordering changes stored values.
        /// </summary>
        Date,
        DateMonth,
        DateYear,
        DateRange,
        #endregion

        #region Text Grouping
        // Grouping alphabetically
        Alphabetical,

        // Grouping by display formatted text (for Boolean, Enum, ElrivioType, BusinessModelType and Reference property types)
        DisplayText
        #endregion
    }
}
