using System.Data.Common;
using VELTETOR.Data;

namespace VELTETOR.Enterprise.Xpo.DB.DatabaseSequences
{
	/// <summary>
	/// Sqlite vlastní analogie pro defaultní SEQUENCE:
	/// <code>
	/// CREATE SEQUENCE someSequenceName START WITH 1 INCREMENT BY 1;
	/// </code>
	/// </summary>
	internal sealed class SqliteSequenceGenerator : IDatabaseSequenceGenerator
	{
		/// <summary>
		/// All sequences share one table with one row per Code. The value stored is the last value
		/// handed out.
		/// </summary>
		private const string SEQUENCE_TABLE = "Sequence_system";

		/// <summary>
		/// Získá další hodnotu ze sekvence v databázi.
		/// </summary>
		/// <param name="sequenceName">Název sekvence v databázi.</param>
		/// <returns>Nijvyšší číslo ze sekvence.</returns>
		public int GetNextValue(string sequenceName)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			// A DbException here most likely means the table is missing. The table is created and
			// the query retried once.
			try
			{
				return GetNextValueCore(wrapper, sequenceName);
			}
			catch (DbException)//Pokud Sequnce*tabulka* neexistuje, dostanece do catche.
			{
				//Vytvořím tabulky a zkusím znovu.
				CreateSequenceCore(wrapper, sequenceName);

				return GetNextValueCore(wrapper, sequenceName);
			}
		}

		public void Reset(string sequenceName)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			try
			{
				// Storing 0 makes the next GetNextValue return 1.
				UpdateSequenceCore(wrapper, sequenceName, 0);
			}
			catch (DbException)//Pokud Sequnce*tabulka* neexistuje, dostanece do catche.			
			{
				//Vytvořím tabulky
				CreateSequenceCore(wrapper, sequenceName);
			}
		}

		public void SetValue(string sequenceName, int value)
		{
			using var wrapper = AdoWrapperRepository.CreateFromAppConfig();

			try
			{
				UpdateSequenceCore(wrapper, sequenceName, value - 1);
			}
			catch (DbException)//Pokud Sequnce*tabulka* neexistuje, dostanece do catche.
			{
				//Vytvořím tabulku a zkusím znovu.
				CreateSequenceCore(wrapper, sequenceName);
				UpdateSequenceCore(wrapper, sequenceName, value - 1);
			}
		}

		/// <summary>
		/// Vrací další hodnotu ze SEQUENCE (nikoli specifickou v SQLite)
		/// </summary>
		/// <param name="wrapper">Rozhraní pro práci s přkamí DB.</param>
		/// <param name="sequence">Název SEQUENCE</param>
		/// <returns>Hodnota ze SEQUENCE</returns>
		private static int GetNextValueCore(IAdoWrapper wrapper, string sequence)
		{
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("'", "''");
			// The insert, increment and read run in one transaction, so concurrent callers cannot
			// read the same value.
			wrapper.ExecuteNonQuery("BEGIN TRANSACTION");

			try
			{
				//Nejde o klasické hodnoty, jde o zvlášít to *ACTUAL sequencenumber*	
				var sqlRequest =
				$"""
                    {TryInsertSequenceIfNotExistsSqlQuery(sequence)}

                    UPDATE {SEQUENCE_TABLE}   
                        SET CurrentValue = CurrentValue + 1   
                        WHERE Code = '{sequence}';  
                    
                    SELECT CurrentValue   
                        FROM {SEQUENCE_TABLE}   
                        WHERE Code = '{sequence}';
                """;

				// GetScalar returns the result of the final SELECT, which is the value after the
				// increment.
				var result = wrapper.GetScalar(sqlRequest);

				wrapper.ExecuteNonQuery("COMMIT");

				return Convert.ToInt32(result);
			}
			catch
			{
				// This rolls back on any failure, then rethrows so the caller's retry path can
				// create the table.
				wrapper.ExecuteNonQuery("ROLLBACK");
				throw;
			}
		}

		/// <summary>
		/// Vytvoří a nastaví tabulky a první hodnoty, pokud neexistují. 
		/// </summary>
		private static void CreateSequenceCore(IAdoWrapper wrapper, string sequence)
		{
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("'", "''");

			//nejde o klasické hodnoty, jde o zvlášít to *AKTUÁLNÍ sequence number*
			var sequenceTable = $"""
                  
                CREATE TABLE IF NOT EXISTS Sequence_system (  
                    Code TEXT PRIMARY KEY,  
                    CurrentValue INTEGER DEFAULT 0  
                );
                """;

			// Running this again is harmless, because both statements do nothing when the table or
			// row already exists.
			var sqlRequest = $"""
                {sequenceTable}
                {TryInsertSequenceIfNotExistsSqlQuery(sequence)}
                """;

			wrapper.ExecuteNonQuery(sqlRequest);
		}

		/// <summary>
		/// Úprava hodnot v DB
		/// </summary>
		/// <param name="wrapper">Rozhraní pro práci s přkamí DB.</param>
		/// <param name="sequence">Název SEQUENCE</param>
		/// <param name="value">Nastavaná hodnota.</param>
		private static void UpdateSequenceCore(IAdoWrapper wrapper, string sequence, int value = 0)
		{
			sequence = SequenceHelper.NormalizeSequenceName(sequence).Replace("'", "''");

			var sqlRequest =
				$"""
                {TryInsertSequenceIfNotExistsSqlQuery(sequence)}

                UPDATE {SEQUENCE_TABLE}   
                    SET CurrentValue = {value}   
                    WHERE Code = '{sequence}';
                """;

			wrapper.ExecuteNonQuery(sqlRequest);
		}

		private static string TryInsertSequenceIfNotExistsSqlQuery(string sequence)
		{
			// A new row starts at 0, so the first increment gives 1. An existing row is left
			// unchanged.
			return
			$"""
              
            INSERT OR IGNORE INTO {SEQUENCE_TABLE} (Code, CurrentValue)   
                VALUES ('{sequence}', 0);
            """;
		}
	}
}
