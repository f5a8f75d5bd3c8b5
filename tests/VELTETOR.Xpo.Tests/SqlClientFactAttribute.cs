using Xunit;

namespace VELTETOR.Xpo.Tests;

/// <summary>
/// A test that creates a Microsoft.Data.SqlClient connection. The package's .NET Framework build
/// calls Windows' kernel32 when the first SqlConnection is made, which Mono does not have, so under
/// Mono (the net48 test run here) the test is skipped.
/// </summary>
public sealed class SqlClientFactAttribute : FactAttribute
{
    public SqlClientFactAttribute()
    {
        if (Type.GetType("Mono.Runtime") != null)
            Skip = "Microsoft.Data.SqlClient cannot create a SqlConnection under Mono (it calls kernel32).";
    }
}
