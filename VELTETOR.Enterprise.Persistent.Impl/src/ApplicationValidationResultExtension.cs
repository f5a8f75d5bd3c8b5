/*
 * Turns application validation results into plain-text error messages and returns null when
 * nothing is invalid. The collection overload keeps results whose Result is not Valid, writes a
 * count header, then writes each result's plain text after a blank line. The single-result
 * overload returns plain text only when Result compares greater than Valid.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Validation.Results;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise
{
	public static class ApplicationValidationResultExtension
	{
		public static string PrintErrorText(this IEnumerable<ApplicationValidationResult> results)
		{
			string errorText = null;

			// A null collection gives a null array here, so the method returns null instead of
			// throwing.
			var invalidResults = results?.Where(x => x.Result != ValidationResult.Valid).ToArray();
			if (invalidResults != null && invalidResults.Any())
			{
				StringBuilder stringBuilder = new StringBuilder();

				if (invalidResults.Length > 0)
				{
					stringBuilder.AppendLine($"{Environment.NewLine}Number of invalid objects: {invalidResults.Length}");
				}

				foreach (var result in invalidResults)
				{
					stringBuilder.AppendLine();
					stringBuilder.AppendLine(result.ToPlainText(true));
				}

				if (stringBuilder.Length > 0)
				{
					errorText = stringBuilder.ToString();
				}
			}

			return errorText;
		}

		public static string PrintErrorText(this ApplicationValidationResult result)
		{
			string errorText = null;

			if (result != null && result.Result > ValidationResult.Valid)
			{
				errorText = result.ToPlainText(true);
			}

			return errorText;
		}
	}
}
