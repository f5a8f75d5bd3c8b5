/*
 * Recognises PostgreSQL connection failures caused by pg_hba.conf rules and pulls out a readable
 * detail plus the client IPv4 address. TryGetPgHbaConfError walks the exception tree to the first
 * PostgresException. It accepts that exception if its SqlState equals the stored code or its text
 * mentions pg_hba.conf. It then picks the best message text and searches it for the address.
 */
using System;
using System.Text.RegularExpressions;
using Npgsql;

namespace Installer.Framework
{
    public static class DatabaseErrorHelper
    {
        private const string PgHbaSqlState = "28000";

        /// <summary>
        /// With no accepted PostgresException it returns false, an empty detail and a null address.
        /// On success the address can still be null when the detail holds no quoted IPv4 after
        /// "host".
        /// </summary>
        public static bool TryGetPgHbaConfError(Exception exception, out string detailMessage, out string ipAddress)
        {
            PostgresException postgresException = FindPostgresException(exception);
            if (postgresException != null && (IsPgHbaSqlState(postgresException) || ContainsPgHbaText(postgresException)))
            {
                detailMessage = ExtractDetail(postgresException);
                ipAddress = ExtractIpAddress(detailMessage);
                return true;
            }

            detailMessage = string.Empty;
            ipAddress = null;
            return false;
        }

        private static string ExtractIpAddress(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                return null;
            }

            // Matches text such as host "a.b.c.d" in any case and captures the dotted part; IPv6
            // or unquoted hosts give no match.
            Regex ipRegex = new Regex(@"host\s+""([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3})""", RegexOptions.IgnoreCase);
            Match match = ipRegex.Match(errorMessage);
            if (match.Success && match.Groups.Count > 1)
            {
                return match.Groups[1].Value;
            }

            return null;
        }

        /// <summary>
        /// Depth-first: a PostgresException is returned as is, each inner exception of an
        /// AggregateException is searched in order, and otherwise the InnerException chain is
        /// followed until null.
        /// </summary>
        private static PostgresException FindPostgresException(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            if (exception is PostgresException postgresException)
            {
                return postgresException;
            }

            if (exception is AggregateException aggregateException)
            {
                foreach (Exception innerException in aggregateException.InnerExceptions)
                {
                    PostgresException nested = FindPostgresException(innerException);
                    if (nested != null)
                    {
                        return nested;
                    }
                }
            }

            return FindPostgresException(exception.InnerException);
        }

        private static bool IsPgHbaSqlState(PostgresException exception)
        {
            return string.Equals(exception.SqlState, PgHbaSqlState, StringComparison.OrdinalIgnoreCase);
        }

        private static bool ContainsPgHbaText(PostgresException exception)
        {
            // Null fields concatenate as empty strings, so any of the four may be missing.
            string searchText = exception.Message + exception.Detail + exception.Where + exception.InternalQuery;
            return searchText.IndexOf("pg_hba.conf", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static string ExtractDetail(PostgresException exception)
        {
            // Prefers Detail, then MessageText, then Message, skipping blank ones; the IP search
            // runs on whichever is chosen.
            return !string.IsNullOrWhiteSpace(exception.Detail)
                ? exception.Detail
                : (!string.IsNullOrWhiteSpace(exception.MessageText) ? exception.MessageText : exception.Message);
        }
    }
}
