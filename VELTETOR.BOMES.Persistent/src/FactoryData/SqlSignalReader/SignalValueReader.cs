/*
 * Turns the rows of a data reader into signal values, checking the column set and rejecting
 * duplicate rows. Columns are matched by lower-cased name to the Code, Value and Timestamp names.
 * The query must return code and value, and may add timestamp, but no other column. Every row is
 * then parsed, and each (code, timestamp) pair may appear only once. The readers derived from this
 * class call it after running their query.
 */
using System.Data.Common;

namespace VELTETOR.BOMES.Persistent.FactoryData.SqlSignalReader
{
#pragma warning disable CA1062 // Validate arguments of public methods

    public abstract class SignalValueReader
    {
        protected async Task<IReadOnlyList<SqlSignalValue>> ReadFromDbDataReaderAsync(DbDataReader reader,
            CancellationToken cancellationToken = default)
        {
            var values = new List<SqlSignalValue>(50);
            bool isWithoutTimestamp = true;
            var availableFields = new List<string>(5);
            // Column positions stay null until a matching column is found; if a name occurs twice,
            // the later position wins.
            int? codeIndex = null, valueIndex = null, timestampIndex = null;

            for (int i = 0; i < reader.FieldCount; i++)
            {
                // A column with no name becomes null, matches none of the known names and so
                // counts as an extra column.
                var name = reader.GetName(i)?.ToLowerInvariant();
                if (name == SqlSignalValue.CodePropertyName)
                {
                    codeIndex = i;
                }
                else if (name == SqlSignalValue.ValuePropertyName)
                {
                    valueIndex = i;
                }
                else if (name == SqlSignalValue.TimestampPropertyName)
                {
                    timestampIndex = i;
                }
                else
                {
                    // Despite its name, this flag turns false for any column that is not code,
                    // value or timestamp, not for a missing timestamp.
                    isWithoutTimestamp = false;
                }

                availableFields.Add(name);
            }

            if (codeIndex == null)
            {
                throw new InvalidOperationException("SQL select does not have the Code property!");
            }

            if (valueIndex == null)
            {
                throw new InvalidOperationException("SQL select does not have the Value property!");
            }

            // The timestamp column is optional, but any extra column is rejected. For columns
            // (Code, Value, Quality) the message lists "code, quality, value", sorted.
            if (!isWithoutTimestamp)
            {
                availableFields.Sort();

                var fields = string.Join(", ", availableFields);
                throw new InvalidOperationException(
                    $"Invalid SELECT column combination! Available columns are (code, value) or (code, timestamp, value)! Provided columns: ({fields})");
            }


            // For each code this holds the timestamp ticks already seen, so duplicates are found
            // in one pass over the rows.
            Dictionary<string, HashSet<long>> timestampLookups = new Dictionary<string, HashSet<long>>();
            SqlSignalValue? signal = null;
            while (await reader.ReadAsync(cancellationToken))
            {
                signal = SqlSignalValue.Parse(reader, codeIndex.Value, valueIndex.Value, timestampIndex);

                if (!timestampLookups.TryGetValue(signal.Code, out var set))
                {
                    set = new HashSet<long>();
                    timestampLookups[signal.Code] = set;
                }

                // Add returns false when the ticks are already in the set, so a second row with
                // the same code and timestamp fails the whole read rather than being skipped.
                if (set.Add(signal.Timestamp.Ticks))
                {
                    values.Add(signal);
                }
                else
                {
                    throw new InvalidOperationException(
                        $"SQL query returned multiple rows with the same Timestamp ({signal.Timestamp:G}) for one Code ('{signal.Code}')!");
                }
            }

            return values;
        }
    }

#pragma warning restore CA1062 // Validate arguments of public methods
}
