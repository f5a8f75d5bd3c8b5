/*
 * Sets up and stamps each report through its persistence lifecycle. At construction the report
 * takes its Guid from the session metadata, seeds IdOriginal from that Guid and records the
 * current security user as its owner. On saving it fills a blank IdOriginal, stamps the last
 * author and the insert and update dates, and registers tag handling. It then derives Code from
 * Name when Code is blank, and for system objects it copies Code into IdOriginal. After saving it
 * calls HandleOnSavedEvent, and the other hooks only delegate to base.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Auditing;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using DevExpress.ExpressApp.ReportsV2;

namespace VELTETOR.Enterprise.BusinessModelling
{
    partial class BaseReport
    {
        public BaseReport(Session session) : base(session)
        {
        }

        #region Events raised by BusinessModelling framework

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // IdOriginal starts as the text form of this session-assigned Guid and keeps it until
            // saving or cloning sets another value.
            Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            IElrivioSecurityUser identificationData = this.ElrivioSession.GetAuditableCurrentUserFromSecurity();
            // With no current security user, the owner id falls back to its default and the owner
            // name to an empty string instead of keeping earlier values.
            if(identificationData!= null)
            {
                ObjectOwnerId = identificationData.Id;
                ObjectOwnerName = identificationData.Name;
            } else
            {
                ObjectOwnerId = default;
                ObjectOwnerName = string.Empty;
            }
            IsSystemObject = false;
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Only a blank IdOriginal is filled here, so a value set by cloning or by
            // UpdateCodeFromName is kept.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // The null-conditional leaves the author name null when no security user is found.
            ObjectLastUpdateAuthorName = this.ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // Both stamps use the same reading, so on a first save DateInsert and DateUpdate are
            // equal; later saves change only DateUpdate.
            var now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

            this.RegisterTagHandling();
            // This runs after the Guid fallback above, so for a system object the Code-based
            // IdOriginal set in OnSavingCore wins.
            OnSavingCore();
        }

        private void OnSavingCore()
        {
            // Passing false means Code is derived from Name only when Code is still blank, so a
            // code the user entered is not overwritten.
            UpdateCodeFromName(false);
            if(IsSystemObject)
            {
                IdOriginal = Code;
            }
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
            this.HandleOnSavedEvent();
        }

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        #endregion

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }
    }
}
