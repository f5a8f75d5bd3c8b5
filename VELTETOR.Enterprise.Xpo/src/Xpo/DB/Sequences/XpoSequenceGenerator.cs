using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.DB.Sequences
{
	/// <summary>
	/// Základní dotaz pro získání další standardní hodnoty.
	/// </summary>
	internal static class XpoSequenceGenerator
	{
		/// <summary>
		/// Vytvoří generátor pro získání další hodnoty ze sequence v databázi
		/// </summary>
		public static ISequenceGenerator CreateGenerator(DatabaseProviderType databaseProvider)
		{
			// Any provider not listed here, including plain non-sequence providers, throws as not
			// supported.
			return databaseProvider switch
			{
				DatabaseProviderType.MsSqlSequence => new MssqlSequenceGenerator(),
				DatabaseProviderType.SqLiteSequence => new SqliteSequenceGenerator(),
				DatabaseProviderType.PostgreSqlSequence => new PostgresSequenceGenerator(),
				DatabaseProviderType.InMemory => InMemoryXpoSequenceGenerator.Instance,
				_ => throw ElrivioNotSupportedException.Create(databaseProvider)
			};
		}
	}
}
