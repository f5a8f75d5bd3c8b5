/*
 * Keeps sequence counters in a dictionary on the shared Instance, guarded by one static lock that
 * the mutating members take. Names pass through SequenceHelper.NormalizeSequenceName, so "orders"
 * and "seq_orders" share one counter. Clone snapshots Instance's counters into a new object, and
 * Load copies such a snapshot back over Instance's entries.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.DB.DatabaseSequences
{
	public sealed class InMemoryDatabaseSequenceGenerator : IDatabaseSequenceGenerator
	{
		internal static InMemoryDatabaseSequenceGenerator Instance { get; } = new();

		readonly static object _lock = new();

		Dictionary<string, int> Sequences { get; } = [];

		/// <summary>
		/// Získá další hodnotu ze sekvence v databázi.
		/// </summary>
		/// <param name="sequenceName">Název sekvence v databázi.</param>
		/// <returns>Nijvyšší číslo ze sekvence.</returns>
		public int GetNextValue(string sequenceName)
		{
			lock (_lock)
			{
				sequenceName = SequenceHelper.NormalizeSequenceName(sequenceName);

				if (!Sequences.TryGetValue(sequenceName, out int lastValue))
				{
					lastValue = 0;
				}

				// A missing name counts as 0, so the first call for a name returns 1 and later
				// calls return 2, 3 and so on.
				Sequences[sequenceName] = ++lastValue;

				return lastValue;
			}
		}

		/// <summary>
		/// Resetuje hodnoty
		/// </summary>
		public static void Reset()
		{
			if (Instance.Sequences.Count > 0)
			{
				lock (_lock)
				{
					Instance.Sequences.Clear();
				}
			}
		}

		public void SetValue(string sequenceName, int value)
		{
			lock (_lock)
			{
				sequenceName = SequenceHelper.NormalizeSequenceName(sequenceName);
				// Stores one less than value because GetNextValue increments before returning, so
				// SetValue("x", 10) stores 9 and the next GetNextValue("x") returns 10.
				Sequences[sequenceName] = value - 1;
			}
		}

		public static void Load(InMemoryDatabaseSequenceGenerator generator)
		{
			if (generator.Sequences.Count == 0)
			{
				InMemoryDatabaseSequenceGenerator.Reset();
			}
			else
			{
				lock (_lock)
				{
					InMemoryDatabaseSequenceGenerator.Instance.Sequences.Clear();
					// An empty snapshot goes through Reset instead, which clears Instance the same
					// way.
					InMemoryDatabaseSequenceGenerator.Instance.Sequences.AddRange(generator.Sequences);
				}
			}
		}

		public static InMemoryDatabaseSequenceGenerator Clone()
		{
			lock (_lock)
			{
				var cloned = new InMemoryDatabaseSequenceGenerator();
				cloned.Sequences.AddRange(Instance.Sequences);

				return cloned;
			}
		}

		void IDatabaseSequenceGenerator.Reset(string sequenceName)
		{
			lock (_lock)
			{
				sequenceName = SequenceHelper.NormalizeSequenceName(sequenceName);
				// With the entry gone, the next GetNextValue for this name starts again at 1.
				Sequences.Remove(sequenceName);
			}
		}
	}
}
