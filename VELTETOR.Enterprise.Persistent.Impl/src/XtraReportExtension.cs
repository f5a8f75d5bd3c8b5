/*
 * Stores and retrieves an XtraReportTag in a report's Tag property. FindXtraReportTag returns the
 * tag or null, and GetXtraReportTag throws when it is absent. CreateXtraReportTag attaches a new
 * tag only when Tag is an empty string. An existing XtraReportTag is returned unless the caller
 * asks for an error.
 */
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise
{
	public static class XtraReportExtension
	{
		public static XtraReportTag FindXtraReportTag(this XtraReport report)
		{
			ElrivioArgumentException.ThrowIfNull(report, nameof(report));

			if (report.Tag is XtraReportTag xtraReportTag)
			{
				return xtraReportTag;
			}

			return null;
		}

		public static XtraReportTag GetXtraReportTag(this XtraReport report)
		{
			XtraReportTag xtraReportTag = report.FindXtraReportTag();
			if (xtraReportTag == null)
			{
				throw new InvalidOperationException("XtraReport doesn't have XtraReportTag! DisplayName: " + report.DisplayName);
			}

			return xtraReportTag;
		}

		public static XtraReportTag CreateXtraReportTag(this XtraReport report, bool throwExceptionIfXtraReportTagAlreadyExists = false)
		{
			XtraReportTag xtraReportTag = report.FindXtraReportTag();
			if (xtraReportTag == null)
			{
				// Only an empty string counts as a free Tag. Null or any other value throws, and
				// the message shows the current value.
				if (report.Tag is string && ((string)report.Tag).Length == 0)
				{
					xtraReportTag = new XtraReportTag();
					report.Tag = xtraReportTag;
				}
				else
				{
					throw new InvalidOperationException(
						string.Format("XtraReport has already tag that is not of the type XtraReportTag. " +
							"DisplayName: {0}, Tag: {1}",
							report.DisplayName,
							report.Tag));
				}
			}
			else
			{
				// By default an existing tag is returned instead of throwing.
				if (throwExceptionIfXtraReportTagAlreadyExists)
				{
					throw new InvalidOperationException("XtraReport already has XtraReportTag. DisplayName: " + report.DisplayName);
				}
			}

			return xtraReportTag;
		}
	}
}
