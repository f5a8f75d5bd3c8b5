using System.Data.Common;
using VELTETOR.Data;

namespace VELTETOR.Enterprise.Xpo.DB.DatabaseSequences
{
	/// <summary>
	/// mssql analogy pro
	/// <code>
	/// CREATE SEQUENCE someSequenceName START WITH 1 INCREMENT BY 1;
	/// </code>
	/// </summary>
	internal sealed class MssqlSequenceGenerator : IDatabaseSequenceGenerator
	{
		/// <summary>
		/// Získá další hodnotu ze sekvence v databázi.
		/// </summary>
		/// <param name="sequenceName">Název sekvence v databázi.</param>
		/// <returns>Nijvyšší číslo ze sekvence.</returns>
		public int GetNextValue(string sequenceName)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			// Any DbException is taken to mean the sequence does not exist. It is then created and
			// the query is tried once more. A second failure propagates.
			try
			{
				return GetNextValueCore(wrapper, sequenceName);
			}
			catch (DbException) //Pokud SEQUENCE neexistuje, dostanece do catche.
			{
				//Vytvořím SEQUENCE a zkusím znovu.
				CreateSequenceCore(wrapper, sequenceName);

				return GetNextValueCore(wrapper, sequenceName);
			}
		}

		/// <summary>
		/// RESTART WITH 1 makes the next value 1. If the sequence is missing, creating it already
		/// gives the same starting point.
		/// </summary>
		public void Reset(string sequenceName)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			try
			{
				UpdateSequenceCore(wrapper, sequenceName);
			}
			catch (DbException) //Pokud SEQUENCE neexistuje, dostanece do catche.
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
				UpdateSequenceCore(wrapper, sequenceName, value);
			}
			catch (DbException) //Pokud SEQUENCE neexistuje, dostanece do catche.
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
			// Doubling "]" keeps the name inside the bracket-quoted identifier.
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("]", "]]");

			// NEXT VALUE returns the sequence's type. The sequence is created AS INT, so the
			// conversion fits.
			var sqlGeneratorNextValue =
				$"SELECT NEXT VALUE FOR [{sequence}]";

			//Provedu dotaz...			
			return Convert.ToInt32(wrapper.GetScalar(sqlGeneratorNextValue));
		}

		/// <summary>
		/// Ručně vytvoří SEQUNCE v databázi.
		/// </summary>
		/// <param name="wrapper">Rozhraní pro práci s přkamí DB.</param>
		/// <param name="sequence">Název SEQUENCE</param>
		private static void CreateSequenceCore(IAdoWrapper wrapper, string sequence)
		{
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("]", "]]");

			var sqlCreate =
				"CREATE SEQUENCE [" + sequence + "] AS INT START WITH 1 INCREMENT BY 1";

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
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("]", "]]");

			// The value is an int, so it is written into the SQL directly without quoting.
			var sqlUpdate =
				$"ALTER SEQUENCE [{sequence}] RESTART WITH {value}";

			//Provedu dotaz...
			wrapper.ExecuteNonQuery(sqlUpdate);
		}
	}
}
