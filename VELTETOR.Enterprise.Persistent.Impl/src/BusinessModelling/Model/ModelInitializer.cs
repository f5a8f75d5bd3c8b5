/*
 * Gathers the business model's persistent entity types, domain-component types and enum types, and
 * hands them to a ModelBuilder and to EnumProcessingHelper. SetupModel is the entry point. It runs
 * each entity's static RegisterEntity hook, then passes each domain component to the builder, then
 * registers each enum under its simple type name. The two public list methods return the same type
 * sets to other callers: exported types are the entities followed by the domain components, and
 * enums are the generated enum list followed by the extra enums. The entity list and the
 * RegisterEntity sequence name the same 78 types in the same order, so adding an entity to only
 * one of them makes registration and the exported type list disagree.
 */
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP;
using VELTETOR.Enterprise.Xpo.Model.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling.Model
{
    /// <summary>
    /// Holds no fields or state. Each method builds its result again on every call, so callers
    /// never share a list they could modify.
    /// </summary>
    public static class ModelInitializer
    {
        
        /// <summary>
        /// An iterator that yields six enum types again on each enumeration. GetEsentEnums appends
        /// them after the 30 generated enums, so they always come last in that list and are
        /// registered last by SetupModel.
        /// </summary>
        static IEnumerable<Type> GetAdditionalEnums()
        {
            yield return typeof(RecurrenceTypeDailyMode);
yield return typeof(ElrivioRecurrenceMode);
yield return typeof(RecurrenceWeekOfMonth);
yield return typeof(RecurrenceWeekDay);
yield return typeof(UserPermissionItemStatus);
yield return typeof(LDAPUserAccountControl);
        }

        
        /// <summary>
        /// An iterator over 11 domain-component types with two consumers. SetupModel passes each
        /// one to builder.DomainComponent, and GetEsentAdditionalExportedTypes appends them after
        /// the entity types. Because it is an iterator, each consumer gets a fresh enumeration in
        /// the same order.
        /// </summary>
        static IEnumerable<Type>  GetDomainComponents()
        {
            yield return typeof(CheckObjectModificator);
yield return typeof(ElrivioRecurrenceInfoDialog);
yield return typeof(CreateApiTokenDialog);
yield return typeof(PersonFullNameBuilder);
yield return typeof(TypePermissionMatrixItem);
yield return typeof(UserPermissionItem);
yield return typeof(UserPermissionDialog);
yield return typeof(LDAPUser);
yield return typeof(ImportFromLDAPDialog);
yield return typeof(SpreadSheetDialog);
yield return typeof(TreeChooser);
        }

        /// <summary>
        /// Registration runs in three steps, and all of them go through this method. First, 78
        /// entities register themselves against the builder. Next, 11 domain components are added
        /// through the builder. Last, 36 enums go to EnumProcessingHelper rather than to the
        /// builder. The method sets no flag to detect a repeated call, so calling it twice repeats
        /// every registration.
        /// </summary>
        public static void SetupModel(ModelBuilder builder)
        {
            // Entity hooks run before any domain component is added. Each hook receives this same
            // builder instance.
            Generator_SetupModelBuilder(builder);
            // Enumerates the iterator directly, so the builder sees the domain components in the
            // order they are yielded.
            foreach (var item in GetDomainComponents())
            {
                builder.DomainComponent(item);
            }
            // GetEsentEnums is called here rather than the generated list alone, so the six extra
            // enums are included in registration.
            foreach (var item in GetEsentEnums())
            {
                // The key is Type.Name, the name without its namespace. For example,
                // typeof(TaskJobState) is registered as "TaskJobState", so two enums with the same
                // simple name in different namespaces would be given the same key.
                EnumProcessingHelper.RegisterEnum(item, item.Name);
            }
        }     
        
        /// <summary>
        /// Hidden from IntelliSense through EditorBrowsableState.Never but still public for
        /// callers. It returns a new list of 78 entity types followed by the 11 domain components,
        /// 89 entries in all.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static List<Type> GetEsentAdditionalExportedTypes()
        {
            // A capacity of 200 is above the 89 entries added, so the list never has to grow while
            // it is filled.
            List<Type> result = new List<Type>(200);
            // The generated entities go first, so the entity types occupy indexes 0 to 77 and the
            // domain components occupy 78 to 88.
            Generator_FillAdditionalExportedTypes(result);
            result.AddRange(GetDomainComponents());
            return result;
        }

        /// <summary>
        /// Also hidden from IntelliSense. It returns a new list of 30 generated enums followed by
        /// the six additional ones, 36 entries. SetupModel calls it to decide which enums to
        /// register.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static List<Type> GetEsentEnums()
        {
            // The preset capacity of 200 is far above the 36 entries added, so there is no
            // reallocation while filling.
            List<Type> result = new List<Type>(200);
            Generator_FillEnumsToRegister(result);
            result.AddRange(GetAdditionalEnums());
            return result;
        }
        
        /// <summary>
        /// Appends the 78 persistent entity types in name order to the caller's list and does not
        /// clear it first. The list must already exist. The types and their order match
        /// Generator_SetupModelBuilder, so the exported types line up one to one with the entities
        /// that register themselves.
        /// </summary>
        static void Generator_FillAdditionalExportedTypes(List<Type> entities) {
            entities.Add(typeof(ApiToken));
            entities.Add(typeof(ApplicationNotification));
            entities.Add(typeof(AuditRecord));
            entities.Add(typeof(BaseReport));
            entities.Add(typeof(BaseSystemInfo));
            entities.Add(typeof(CalculatedPropertyIssue));
            entities.Add(typeof(CleanTypeSetting));
            entities.Add(typeof(Comment));
            entities.Add(typeof(CustomProperty));
            entities.Add(typeof(CustomPropertyCategory));
            entities.Add(typeof(CustomPropertyItem));
            entities.Add(typeof(CustomPropertySchema));
            entities.Add(typeof(DashboardData));
            entities.Add(typeof(DashboardDataToVisibilityLink));
            entities.Add(typeof(Document));
            entities.Add(typeof(DocumentLink));
            entities.Add(typeof(DocumentToVisibilityLink));
            entities.Add(typeof(DocumentType));
            entities.Add(typeof(EmailMessage));
            entities.Add(typeof(EmailMessageToDocumentLink));
            entities.Add(typeof(GeneralSystemInfo));
            entities.Add(typeof(IntegerSequence));
            entities.Add(typeof(ModelDifference));
            entities.Add(typeof(ModelDifferenceAspect));
            entities.Add(typeof(ModuleInfo));
            entities.Add(typeof(NotificationEmail));
            entities.Add(typeof(NotificationPattern));
            entities.Add(typeof(NotificationRecipient));
            entities.Add(typeof(NotificationRecipientEntity));
            entities.Add(typeof(NotificationRecipientGroup));
            entities.Add(typeof(NotificationRecipientToGroupLink));
            entities.Add(typeof(NotificationTemplate));
            entities.Add(typeof(NotificationTemplateHeader));
            entities.Add(typeof(NotificationTemplateToRecipientLink));
            entities.Add(typeof(PermissionObject));
            entities.Add(typeof(PermissionPolicyMemberPermissionsObject));
            entities.Add(typeof(PermissionPolicyNavigationPermissionsObject));
            entities.Add(typeof(PermissionPolicyObjectPermissionsObject));
            entities.Add(typeof(PermissionPolicyRole));
            entities.Add(typeof(PermissionPolicyTypePermissionsObject));
            entities.Add(typeof(PermissionPolicyUser));
            entities.Add(typeof(PurgeResult));
            entities.Add(typeof(ReindexTypeSetting));
            entities.Add(typeof(ReportDelivery));
            entities.Add(typeof(ReportDeliveryEmailMessage));
            entities.Add(typeof(ReportDeliveryGroup));
            entities.Add(typeof(ReportDeliveryToRecipientLink));
            entities.Add(typeof(ScheduledNotificationTemplate));
            entities.Add(typeof(Script));
            entities.Add(typeof(ScriptComponent));
            entities.Add(typeof(ScriptToComponentLink));
            entities.Add(typeof(StoredView));
            entities.Add(typeof(StoredViewToVisibilityLink));
            entities.Add(typeof(SyncUnitInfo));
            entities.Add(typeof(SystemLog));
            entities.Add(typeof(SystemSetup));
            entities.Add(typeof(Tag));
            entities.Add(typeof(TaskJob));
            entities.Add(typeof(TaskJobCategory));
            entities.Add(typeof(TaskJobExecution));
            entities.Add(typeof(TaskJobStatus));
            entities.Add(typeof(TaskJobToTriggerLink));
            entities.Add(typeof(TaskJobTrigger));
            entities.Add(typeof(TriggeredNotificationTemplate));
            entities.Add(typeof(TypeObject));
            entities.Add(typeof(UserToFavoriteObjectLink));
            entities.Add(typeof(UserToRoleLink));
            entities.Add(typeof(VisibilityLink));
            entities.Add(typeof(Workflow));
            entities.Add(typeof(WorkflowCondition));
            entities.Add(typeof(WorkflowPostFunction));
            entities.Add(typeof(WorkflowStatus));
            entities.Add(typeof(WorkflowStatusOverview));
            entities.Add(typeof(WorkflowTransition));
            entities.Add(typeof(WorkflowTransitionRecord));
            entities.Add(typeof(WorkflowTransitionRoleApproval));
            entities.Add(typeof(WorkflowTransitionSource));
            entities.Add(typeof(XafActionAccessRule));
        }

        /// <summary>
        /// Appends the 30 generated enum types in name order to the caller's list without clearing
        /// it. SetupModel registers each of them through EnumProcessingHelper, keyed by its simple
        /// type name.
        /// </summary>
        static void Generator_FillEnumsToRegister(List<Type> enums) {
            enums.Add(typeof(AuditRecordType));
            enums.Add(typeof(CustomPropertyDataType));
            enums.Add(typeof(CustomPropertySchemaScope));
            enums.Add(typeof(CustomPropertyType));
            enums.Add(typeof(ElrivioLayoutLocation));
            enums.Add(typeof(ElrivioMonth));
            enums.Add(typeof(ElrivioOrientation));
            enums.Add(typeof(ElrivioPermissionPolicy));
            enums.Add(typeof(ElrivioPermissionState));
            enums.Add(typeof(ElrivioPosition));
            enums.Add(typeof(ElrivioRecurrenceType));
            enums.Add(typeof(ElrivioScheduleType));
            enums.Add(typeof(ElrivioVisibilityMode));
            enums.Add(typeof(ElrivioWeekDays));
            enums.Add(typeof(ElrivioWeekOfMonth));
            enums.Add(typeof(FileType));
            enums.Add(typeof(LDAPAuthenticationType));
            enums.Add(typeof(MailMessageState));
            enums.Add(typeof(NotificationRecipientType));
            enums.Add(typeof(NotificationTemplateType));
            enums.Add(typeof(QuartzInterval));
            enums.Add(typeof(ReleaseMode));
            enums.Add(typeof(StoredViewType));
            enums.Add(typeof(SvgImageColor));
            enums.Add(typeof(SystemLogLevel));
            enums.Add(typeof(TaskJobExecutionState));
            enums.Add(typeof(TaskJobState));
            enums.Add(typeof(TaskJobTriggerType));
            enums.Add(typeof(VisibilityLinkType));
            enums.Add(typeof(WorkflowStatusCategory));
        }

        /// <summary>
        /// Calls the static RegisterEntity hook on each of the 78 entity types, in the same name
        /// order as Generator_FillAdditionalExportedTypes. What each hook adds to the builder is
        /// decided by that entity. An exception from any hook stops the sequence there, and the
        /// remaining entities, the domain components and the enums are not registered.
        /// </summary>
        static void Generator_SetupModelBuilder(ModelBuilder builder) {
            ApiToken.RegisterEntity(builder);
            ApplicationNotification.RegisterEntity(builder);
            AuditRecord.RegisterEntity(builder);
            BaseReport.RegisterEntity(builder);
            BaseSystemInfo.RegisterEntity(builder);
            CalculatedPropertyIssue.RegisterEntity(builder);
            CleanTypeSetting.RegisterEntity(builder);
            Comment.RegisterEntity(builder);
            CustomProperty.RegisterEntity(builder);
            CustomPropertyCategory.RegisterEntity(builder);
            CustomPropertyItem.RegisterEntity(builder);
            CustomPropertySchema.RegisterEntity(builder);
            DashboardData.RegisterEntity(builder);
            DashboardDataToVisibilityLink.RegisterEntity(builder);
            Document.RegisterEntity(builder);
            DocumentLink.RegisterEntity(builder);
            DocumentToVisibilityLink.RegisterEntity(builder);
            DocumentType.RegisterEntity(builder);
            EmailMessage.RegisterEntity(builder);
            EmailMessageToDocumentLink.RegisterEntity(builder);
            GeneralSystemInfo.RegisterEntity(builder);
            IntegerSequence.RegisterEntity(builder);
            ModelDifference.RegisterEntity(builder);
            ModelDifferenceAspect.RegisterEntity(builder);
            ModuleInfo.RegisterEntity(builder);
            NotificationEmail.RegisterEntity(builder);
            NotificationPattern.RegisterEntity(builder);
            NotificationRecipient.RegisterEntity(builder);
            NotificationRecipientEntity.RegisterEntity(builder);
            NotificationRecipientGroup.RegisterEntity(builder);
            NotificationRecipientToGroupLink.RegisterEntity(builder);
            NotificationTemplate.RegisterEntity(builder);
            NotificationTemplateHeader.RegisterEntity(builder);
            NotificationTemplateToRecipientLink.RegisterEntity(builder);
            PermissionObject.RegisterEntity(builder);
            PermissionPolicyMemberPermissionsObject.RegisterEntity(builder);
            PermissionPolicyNavigationPermissionsObject.RegisterEntity(builder);
            PermissionPolicyObjectPermissionsObject.RegisterEntity(builder);
            PermissionPolicyRole.RegisterEntity(builder);
            PermissionPolicyTypePermissionsObject.RegisterEntity(builder);
            PermissionPolicyUser.RegisterEntity(builder);
            PurgeResult.RegisterEntity(builder);
            ReindexTypeSetting.RegisterEntity(builder);
            ReportDelivery.RegisterEntity(builder);
            ReportDeliveryEmailMessage.RegisterEntity(builder);
            ReportDeliveryGroup.RegisterEntity(builder);
            ReportDeliveryToRecipientLink.RegisterEntity(builder);
            ScheduledNotificationTemplate.RegisterEntity(builder);
            Script.RegisterEntity(builder);
            ScriptComponent.RegisterEntity(builder);
            ScriptToComponentLink.RegisterEntity(builder);
            StoredView.RegisterEntity(builder);
            StoredViewToVisibilityLink.RegisterEntity(builder);
            SyncUnitInfo.RegisterEntity(builder);
            SystemLog.RegisterEntity(builder);
            SystemSetup.RegisterEntity(builder);
            Tag.RegisterEntity(builder);
            TaskJob.RegisterEntity(builder);
            TaskJobCategory.RegisterEntity(builder);
            TaskJobExecution.RegisterEntity(builder);
            TaskJobStatus.RegisterEntity(builder);
            TaskJobToTriggerLink.RegisterEntity(builder);
            TaskJobTrigger.RegisterEntity(builder);
            TriggeredNotificationTemplate.RegisterEntity(builder);
            TypeObject.RegisterEntity(builder);
            UserToFavoriteObjectLink.RegisterEntity(builder);
            UserToRoleLink.RegisterEntity(builder);
            VisibilityLink.RegisterEntity(builder);
            Workflow.RegisterEntity(builder);
            WorkflowCondition.RegisterEntity(builder);
            WorkflowPostFunction.RegisterEntity(builder);
            WorkflowStatus.RegisterEntity(builder);
            WorkflowStatusOverview.RegisterEntity(builder);
            WorkflowTransition.RegisterEntity(builder);
            WorkflowTransitionRecord.RegisterEntity(builder);
            WorkflowTransitionRoleApproval.RegisterEntity(builder);
            WorkflowTransitionSource.RegisterEntity(builder);
            XafActionAccessRule.RegisterEntity(builder);
        }
    }

}
