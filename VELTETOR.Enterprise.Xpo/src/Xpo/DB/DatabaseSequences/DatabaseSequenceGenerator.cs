using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.DB.DatabaseSequences
{
	/// <summary>
	/// Základní dotaz pro získání další standardní hodnoty.
	/// </summary>	
	public static class DatabaseSequenceGenerator
	{
		/// <summary>
		/// Vytvoří generátor pro získání další hodnoty ze sequence v databázi
		/// </summary>
		public static IDatabaseSequenceGenerator CreateGenerator(DatabaseProviderType databaseProvider)
		{
			// This has the same mapping as XpoSequenceGenerator, but InMemory returns the shared
			// singleton, so all callers see the same counters.
			return databaseProvider switch
			{
				DatabaseProviderType.MsSqlSequence => new MssqlSequenceGenerator(),
				DatabaseProviderType.SqLiteSequence => new SqliteSequenceGenerator(),
				DatabaseProviderType.PostgreSqlSequence => new PostgresSequenceGenerator(),
				DatabaseProviderType.InMemory => InMemoryDatabaseSequenceGenerator.Instance,
				_ => throw ElrivioNotSupportedException.Create(databaseProvider)
			};
		}
	}
}
