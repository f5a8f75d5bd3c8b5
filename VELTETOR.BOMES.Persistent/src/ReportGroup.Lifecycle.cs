namespace VELTETOR.BOMES.Persistent {
    using System;
    using DevExpress.Xpo;
    using DevExpress.Data.Filtering;
	using DevExpress.Data.Linq;
    using VELTETOR.Utils;
    using VELTETOR.Enterprise;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.IO;
    using VELTETOR.Enterprise.BusinessModelling;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.Security;
    using VELTETOR.Enterprise.Scripting;
    using VELTETOR.Utils.Exceptions;
#if XAF
    using DevExpress.Persistent.Validation;
    using DevExpress.ExpressApp.Model;
#endif  
    using DevExpress.Persistent.Base;

    public sealed partial class ReportGroup
    {
        private string description = string.Empty;
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private string objectOwnerName = string.Empty;

        public ReportGroup(DevExpress.Xpo.Session session) : base(session) { }
        #region ElrivioCustomCode
        #region AIC
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            var user = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity();
            if (user != null)
            {
                ObjectOwnerId = user.Id;
                ObjectOwnerName = user.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
        }
        #endregion AIC
        #region OL
        protected override void OnLoading()
        {
            base.OnLoading();
        }
        #endregion OL
        #region INTD
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        #endregion INTD
        #region OC
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, Object oldValue, Object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }
        #endregion OC
        #region OS
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;
            var now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                SetPropertyValue(ReportGroup.DateInsertPropertyName, ref dateInsert, now);
            }
            SetPropertyValue(ReportGroup.DateUpdatePropertyName, ref dateUpdate, now);
        }
        #endregion OS
        #region INTD
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }
        #endregion INTD
        #region OD
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }
        #endregion OD
        #region INTD
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }
        #endregion INTD
        #region IPPC
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion IPPC
        #region CM
        protected override void CheckModel()
        {
            base.CheckModel();
        }
        #endregion CM
        #endregion ElrivioCustomCode
    }
}
