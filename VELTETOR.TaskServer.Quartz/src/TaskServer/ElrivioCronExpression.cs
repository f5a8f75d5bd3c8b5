using System;
using Quartz;

namespace VELTETOR.TaskServer
{
    /// <summary>
    /// A cron expression in the form the task server schedules with (seconds, minutes, hours, day of
    /// month, month, day of week, optional year), checked and described by Quartz.
    /// </summary>
    public class ElrivioCronExpression
    {
        private readonly CronExpression _expression;

        /// <summary>
        /// Throws <see cref="FormatException"/> when the text is not a valid cron expression.
        /// </summary>
        public ElrivioCronExpression(string cronExpression)
        {
            _expression = new CronExpression(cronExpression);
        }

        /// <summary>
        /// Multi-line text listing the seconds, minutes, hours, days, months and years the
        /// expression fires at.
        /// </summary>
        public string GetExpressionSummary() => _expression.GetExpressionSummary();

        public static bool IsValidExpression(string cronExpression) => CronExpression.IsValidExpression(cronExpression);
    }
}
