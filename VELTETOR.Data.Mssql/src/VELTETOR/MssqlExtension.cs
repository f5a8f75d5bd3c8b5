/*
 * Adds a parameter helper that stores DBNull.Value for a null value, because ADO.NET treats a
 * parameter whose value is null as not supplied.
 */
using Microsoft.Data.SqlClient;
using System;

namespace VELTETOR
{
    public static class MssqlExtension
    {
        public static SqlParameter AddWithNullable(this SqlParameterCollection parameters, string parameterName, object? value)
        {
            if(value != null)
            {
                return parameters.AddWithValue(parameterName, value);
            }
            return parameters.AddWithValue(parameterName, DBNull.Value);
        }
    }
}
