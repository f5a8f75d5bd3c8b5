/*
 * Declares Tag's backing fields and the name and size constants that the properties, the save hook
 * and the model registration share. On save, validation rejects two tags with the same Name and
 * Group pair. The class turns off optimistic locking and deferred deletion, so deletes remove rows
 * outright.
 */
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Base;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [RuleCombinationOfPropertiesIsUnique("VR_Tag_Unique_Name_Group", DefaultContexts.Save, "Name, Group", Name = "Unique_Name_Group", CustomMessageTemplate = "")]
    [OptimisticLocking(false), DeferredDeletion(false)]
    public sealed partial class Tag : ElrivioBaseObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedObject, IIntIdentifiedObject
    {
        #region Meta Data Definitions

        #region DateInsert

        /// <summary>
        /// Property name constants are passed both to SetPropertyValue and to the registration
        /// builder, so renaming a property means changing its constant too.
        /// </summary>
        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>The field that represents the DateInsert member value.</summary>
        [ValueConverter(typeof(Xpo.ValueConverters.GeneralDateTimeConverter))]
        [Persistent("DateInsert")]
        private DateTime dateInsert = default;

        #endregion

        #region DateUpdate

        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>The field that represents the DateUpdate member value.</summary>
        [ValueConverter(typeof(Xpo.ValueConverters.GeneralDateTimeConverter))]
        [Persistent("DateUpdate")]
        private DateTime dateUpdate = default;

        #endregion

        #region Group

        public const string GroupPropertyName = "Group";
        /// <summary>
        /// The maximum length of 50 feeds both the Size attribute and the registered size, and Name
        /// uses 100 the same way.
        /// </summary>
        public const int GroupPropertySize = 50;
        /// <summary>
        /// Starts empty rather than null, so a fresh Tag reads an empty Group and an IdOriginal
        /// without null parts.
        /// </summary>
        string group = string.Empty;

        #endregion

        #region Guid

        public const string GuidPropertyName = "Guid";

        /// <summary>The field that represents the Guid member value.</summary>
        private Guid guid = default;

        #endregion

        #region Id

        public const string IdPropertyName = "Id";

        /// <summary>The field that represents the Id member value.</summary>
        private int id = default;

        #endregion

        #region Name

        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 100;

        /// <summary>The field that represents the Name member value.</summary>
        string name = string.Empty;

        #endregion

        #endregion Meta Data Definitions
    }
}
