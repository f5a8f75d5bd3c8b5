/*
 * Declares a class-level attribute that carries a list of reference names, and a session helper
 * that looks up an ExecutionRecurrence by exact cron expression and can build one when none is
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Json = System.Collections.Generic.KeyValuePair<string, object>;

namespace VELTETOR.Enterprise {
    [AttributeUsageAttribute(AttributeTargets.Class, Inherited = true)]
    public sealed class AutoRefreshedReferencesAttribute : Attribute {
        public AutoRefreshedReferencesAttribute(params string[] referenceNames) {
            // The names are stored exactly as passed; an attribute given no arguments holds an
            // empty array.
            ReferenceNames = referenceNames;
        }

        public string[] ReferenceNames { get; }
    }

    #region Templates

    #region Cron expressions

    public static class CronExpressionTemplateHelper {
        public static VELTETOR.BOMES.Persistent.ExecutionRecurrence FindCronExpression(this VELTETOR.Enterprise.Xpo.IElrivioSession session, string cronExpression, bool createIfNotFound = false) {
            VELTETOR.BOMES.Persistent.ExecutionRecurrence existingTemplate =
                new VELTETOR.Enterprise.Xpo.ElrivioXPQuery<VELTETOR.BOMES.Persistent.ExecutionRecurrence>(session).FirstOrDefault(i =>
                    i.CronExpression == cronExpression);

            // A match that is deleted counts as missing, so a fresh record is built; when
            // createIfNotFound is false, the null or deleted result is returned unchanged.
            if (existingTemplate.IsNullOrDeleted() && createIfNotFound)
            {
                existingTemplate = new VELTETOR.BOMES.Persistent.ExecutionRecurrence(session.Session);
                existingTemplate.CronExpression = cronExpression;
                // The display name is the summary that ElrivioCronExpression produces for the same
                // expression.
                existingTemplate.Name = new VELTETOR.TaskServer.ElrivioCronExpression(cronExpression).GetExpressionSummary();
            }

            return existingTemplate;
        }
    }


    #endregion
    #endregion
}
