using VELTETOR.Data;

namespace VELTETOR.Enterprise.Xpo.DB.DatabaseSequences
{
	/// <summary>
	/// Postgres analogy pro
	/// <code>
	/// CREATE SEQUENCE someSequenceName START WITH 1 INCREMENT BY 1;
	/// </code>
	/// </summary>
	internal sealed class PostgresSequenceGenerator : IDatabaseSequenceGenerator
	{
		/// <summary>
		/// Získá další hodnotu ze sekvence v databázi.
		/// </summary>
		/// <param name="sequenceName">Název sekvence v databázi.</param>
		/// <returns>Nijvyšší číslo ze sekvence.</returns>
		public int GetNextValue(string sequenceName)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			try
			{
				//Příslůšná závislost je pouze na provideru postrsql, takže "specifické" odchytávání výjimek.
				return GetNextValueCore(wrapper, sequenceName);
			}
			catch (Exception firstException) when (firstException.GetType().Name.Contains("PostgresException")) //Pokud SEQUENCE neexistuje, dostanece do catche.
			{
				//Vytvořím SEQUENCE a zkusím znovu.
				try
				{
					CreateSequenceCore(wrapper, sequenceName);
				}
				catch (Exception createFailedException)
				{
					// If creating the sequence fails, the original lookup error is reported
					// together with the create error.
					throw new AggregateException(firstException, createFailedException);
				}

				return GetNextValueCore(wrapper, sequenceName);
			}
		}

		public void Reset(string sequenceName)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			try
			{
				//Příslůšná závislost je pouze na provideru postrsql, takže "specifické" odchytávání výjimek.
				UpdateSequenceCore(wrapper, sequenceName);
			}
			catch (Exception exception) when (exception.GetType().Name.Contains("PostgresException")) //Pokud SEQUENCE neexistuje, dostanece do catche.
			{
				//Vytvořím SEQUENCE.
				CreateSequenceCore(wrapper, sequenceName);
			}
		}

		public void SetValue(string sequenceName, int value)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			try
			{
				//Příslůšná závislost je pouze na provideru postrsql, takže "specifické" odchytávání výjimek.
				UpdateSequenceCore(wrapper, sequenceName, value);
			}
			catch (Exception exception) when (exception.GetType().Name.Contains("PostgresException"))//Pokud SEQUENCE neexistuje, dostanece do catche.
			{
				//Vytvořím SEQUENCE a zkusím znovu.
				CreateSequenceCore(wrapper, sequenceName);
				UpdateSequenceCore(wrapper, sequenceName, value);
			}
		}

		/// <summary>
		/// Vrací další hodnotu ze SEQUENCE, převáděnou z 64bitôvych integerů na 32bitové.
		/// </summary>
		/// <param name="wrapper">Rozhraní pro práci s přkamí DB.</param>
		/// <param name="sequence">Název SEQUENCE</param>
		/// <returns>32bitová hodnota ze SEQUENCE.</returns>
		private static int GetNextValueCore(IAdoWrapper wrapper, string sequence)
		{
			// The name is passed as a string literal to nextval and quoted as an identifier inside
			// it. That is why both double quotes and single quotes are doubled here.
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("\"", "\"\"").Replace("'", "''");

			var sqlGeneratorNextValue =
				$"SELECT nextval('\"{sequence}\"')";

			//Provedu dotaz...			
			return wrapper.GetScalarInt32(sqlGeneratorNextValue);
		}

		/// <summary>
		/// Ručně vytvoří SEQUNCE v databázi.
		/// </summary>
		/// <param name="wrapper">Rozhraní pro práci s přkamí DB.</param>
		/// <param name="sequence">Název SEQUENCE</param>
		private static void CreateSequenceCore(IAdoWrapper wrapper, string sequence)
		{
			// CREATE and ALTER take the identifier directly, so only double quotes need doubling.
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("\"", "\"\"");

			var sqlCreate =
				$"CREATE SEQUENCE \"{sequence}\" AS INTEGER START WITH 1 INCREMENT BY 1";

			//Provedu dotaz...
			wrapper.ExecuteNonQuery(sqlCreate);
		}

		/// <summary>
		/// Nastaví další hodnotu, kterou vrátí <see cref="GetNextValueCore(IAdoWrapper, string)"/>.
		/// Používá se při nutnosti resetu sequence nebo při Upgradu.
		/// </summary>
		/// <param name="wrapper">Rozhraní pro práci s přkamí DB.</param>
		/// <param name="sequence">Název SEQUENCE</param>
		/// <param name="value">Hodnota, od které sequence znovu začne.</param>
		private static void UpdateSequenceCore(IAdoWrapper wrapper, string sequence, int value = 1)
		{
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("\"", "\"\"");

			var sqlUpdate =
				$"ALTER SEQUENCE \"{sequence}\" RESTART WITH {value}";

			//Provedu dotaz...
			wrapper.ExecuteNonQuery(sqlUpdate);
		}
	}
}
