/*
 * Validation result for a notification template, using its name, system flag, id and the full name
 * of its notification object type.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class NotificationTemplateValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => "Notification Template";

        protected override string ObjectName => this.NotificationTemplate.Name;

        protected override string TargetType => this.NotificationTemplate.NotificationObjectType?.GetFullName();

        public NotificationTemplate NotificationTemplate { get; }

        public override Boolean? IsSystemObject => this.NotificationTemplate.IsSystemObject;

        /// <summary>
        /// A null template yields the id "None" in the base constructor and is then rejected by
        /// ThrowIfNull.
        /// </summary>
        internal NotificationTemplateValidationResult(NotificationTemplate template)
            : base(template?.Id.ToString())
        {
            ElrivioArgumentException.ThrowIfNull(template, nameof(template));
            this.NotificationTemplate = template;
        }
    }
}
