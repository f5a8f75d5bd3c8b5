/*
 * Rebuilds the stored list of calculated-property issues. All existing CalculatedPropertyIssue
 * rows are deleted, CalculatedPropertyValidator checks every table, and each invalid row becomes a
 * new issue object in the same unit of work. ExecuteAsync owns that unit of work, logs either a
 * no-problems message or the issue count, and commits once at the end, so the deletions and the
 * new issues are saved together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations.Validation;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.BusinessModelling.SystemInformation
{
	public class CalculationIssuesManager
	{
		public static async Task ExecuteAsync(IUnitOfWorkFactory factory, CancellationToken cancellationToken = default)
		{
			using (IElrivioUnitOfWork uow = factory.CreateUnitOfWork())
			{
				var issues = await new CalculationIssuesManager().GenerateCalculationIssuesAsync(uow, cancellationToken);
				// This check comes before the commit: if cancellation was requested, the exception
				// leaves the using block without reaching CommitChanges, so neither the deletion
				// of old issues nor the new issues are saved.
				cancellationToken.ThrowIfCancellationRequested();
				if (issues == null || issues.Count == 0)
				{
					ElrivioLogger.Get(typeof(CalculationIssuesManager)).LogInformation(ElrivioLogSections.DATA_VALIDATION, "No problems were found in the calculated properties.");
				}
				else
				{
					ElrivioLogger.Get(typeof(CalculationIssuesManager)).LogWarning(ElrivioLogSections.DATA_VALIDATION, $"Errors were found in the calculated properties. Check the Calculated Issues list view! Error count: {issues.Count}");
				}
				uow.CommitChanges();
			}
		}

		public async Task<List<CalculatedPropertyIssue>> GenerateCalculationIssuesAsync(IElrivioSession session, CancellationToken cancellationToken = default)
		{
			// Old issues are removed first, so a run leaves only the issues found now; the deletes
			// stay pending in the session until the caller commits.
			var deleteIssues = await session.Session.Query<CalculatedPropertyIssue>().ToArrayAsync(cancellationToken);
			await session.Session.DeleteAsync(deleteIssues, cancellationToken);

			CalculatedPropertyValidator validator = new CalculatedPropertyValidator();
			List<InvalidCalculationTable> results = validator.ValidateAllTables(session).ToList();
			var issues = new List<CalculatedPropertyIssue>();

			foreach (InvalidCalculationTable item in results.Where(x => x.Rows.Count > 0))
			{
				foreach (InvalidCalculationRow row in item.Rows)
				{
					CalculatedPropertyIssue calculatedPropertyIssue = new CalculatedPropertyIssue(session.Session);
					calculatedPropertyIssue.ActualValue = row.ActualValue;
					calculatedPropertyIssue.CorrectValue = row.CorrectValue;
					calculatedPropertyIssue.PropertyName = row.PropertyName;
					calculatedPropertyIssue.OwnerId = row.Id;
					// The owner type comes from the validated table's class, so every issue from
					// one table shares it, while OwnerId tells the rows apart.
					calculatedPropertyIssue.OwnerType = BusinessModelType.Get(item.TypeInfo.XPClassInfo.ClassType);
					issues.Add(calculatedPropertyIssue);
				}
			}

			return issues;
		}
	}
}
