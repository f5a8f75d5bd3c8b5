/*
 * Builds a Grafana dashboard link. BaseUrl and TargetDashboard are joined with no separator, then
 * the query parameters follow: a 5-second refresh, one metric_code variable for each distinct
 * metric code, and a from/to time range. The time range is taken from those providers that are
 * also signal values.
 */
using System;
using System.Text;
using System.Collections.Generic;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using System.Linq;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    /// <summary>
    /// Drží informace o adrese na Grafanu.
    /// </summary>
    /// <remarks>
    /// Odkazuje také na dashboard na něm. Tato URL poté může být vystavena v podobě odkazu na
    /// dashboard pro jednotlivý kvantpoint v BOMES.
    /// </remarks>
    public class GrafanaUrlBuilder
    {
        public GrafanaUrlBuilder(string baseUrl, string targetDashboard)
        {
            BaseUrl = baseUrl;
            TargetDashboard = targetDashboard;
        }

        public string BaseUrl { get; }
        public string TargetDashboard { get; }


        /// <summary>
        /// Vrátí adresu na Grafanu na specifický produkt, výrobní částkvu, atd.
        /// </summary>
        /// <returns>Absolutní adresa na Grafanu</returns>
        public string CreateUrl(IEnumerable<IMetricsProvider> metricsProviders)
        {
            HashSet<string> metricCodes = new HashSet<string>();

            // The input is turned into an array once, so a lazy sequence is enumerated only a
            // single time. An empty input returns an empty string.
            var providers = metricsProviders as IMetricsProvider[] ?? metricsProviders.ToArray();
            if (providers.Length == 0) return string.Empty;

            DateTime? minTimestamp = null;
            DateTime? maxTimestamp = null;

            foreach (var metricsProvider in providers)
            {
                // Providers that are not signal values add metric codes but no time range. If no
                // provider is a signal value, the link has no from/to part.
                if (metricsProvider is ISignalValue signalValue)
                {
                    if (!minTimestamp.HasValue || minTimestamp.Value > signalValue.Timestamp)
                    {
                        minTimestamp = signalValue.Timestamp;
                    }

                    if (!maxTimestamp.HasValue || maxTimestamp.Value < signalValue.Timestamp)
                    {
                        maxTimestamp = signalValue.Timestamp;
                    }
                }

                // The HashSet drops duplicate codes, so each code appears once. The parameters
                // follow the set's enumeration order.
                metricsProvider.Metrics.ForEach(i => metricCodes.Add(i.Code));
            }

            var sbMetricCodes = new StringBuilder();

            sbMetricCodes.Append("&refresh=5s");
            foreach (var metricCode in metricCodes)
            {
                sbMetricCodes.Append($"&var-metric_code={metricCode}");
            }
            var fromToSegment = CreateFromToSegment(minTimestamp, maxTimestamp);
            return $"{BaseUrl}{TargetDashboard}{sbMetricCodes}{fromToSegment}";
        }

        private string CreateFromToSegment(DateTime? minTimestamp, DateTime? maxTimestamp)
        {
            // CreateUrl always sets both timestamps together, so this throw only guards other
            // callers.
            if (minTimestamp.HasValue != maxTimestamp.HasValue)
            {
                throw new InvalidOperationException();
            }
            if (!minTimestamp.HasValue || !maxTimestamp.HasValue)
            {
                return string.Empty;
            }

            //povolím i nekonzistentní data (i když nemají být)

            if (minTimestamp == maxTimestamp)
            {
                // A single instant is widened to two hours around it. A signal at 10:00 gives a
                // range from 09:00 to 11:00.
                minTimestamp = maxTimestamp.Value.AddHours(-1);
                maxTimestamp = maxTimestamp.Value.AddHours(1);
            }

            var minUnixTimestamp = ConvertToUnixTimestamp(minTimestamp.Value);
            var maxUnixTimestamp = ConvertToUnixTimestamp(maxTimestamp.Value);

            return $"&from={minUnixTimestamp}&to={maxUnixTimestamp}";
        }

        /// <summary>
        /// DateTimeOffset takes the local offset for Local and Unspecified values and zero for Utc
        /// ones, so the DateTime's Kind changes the milliseconds-since-epoch result.
        /// </summary>
        private static long ConvertToUnixTimestamp(DateTime dateTime)
        {
            var unixOffset = new DateTimeOffset(dateTime);
            return unixOffset.ToUnixTimeMilliseconds();
        }

    }


}
