/*
 * Hands out integer values from named counters kept in an SQL Server table, and lets callers
 * overwrite, reset or delete a counter. Each public method opens its own wrapper from app config,
 * builds one parameterised command, runs it and disposes both, so no connection or state is shared
 * between calls. The next-value and set-value paths share FillParameters for the name and the
 * three defaults, which only take effect when the name has no row yet. Reset goes through SetValue
 * with 0, and Delete binds only the name.
 */
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Data;

namespace VELTETOR.Enterprise.Xpo.DB.Sequences {

    /// <summary>
    /// The counters live in the IntegerSequence table. Each call opens its own wrapper from app
    /// config and runs one MERGE statement, so the step and the returned value come from that
    /// single statement.
    /// </summary>
    internal class MssqlSequenceGenerator : ISequenceGenerator {
        private const string INSERT_OR_UPDATE_SQL = @"MERGE [IntegerSequence] WITH (HOLDLOCK) AS target
USING (SELECT @p1 AS [Identifier]) AS source
ON target.[Identifier] = source.[Identifier]
WHEN MATCHED THEN
    UPDATE SET [Value] = CASE 
        WHEN target.[MaxValue] IS NOT NULL AND target.[Value] > target.[MaxValue] THEN
            CASE WHEN target.[IsValueRotationEnabled] = 1 THEN target.[Step] ELSE target.[Value] END
        WHEN target.[MaxValue] IS NOT NULL AND target.[Value] + target.[Step] > target.[MaxValue] THEN
            CASE WHEN target.[IsValueRotationEnabled] = 1 THEN target.[Step] ELSE target.[Value] + target.[Step] END
        ELSE target.[Value] + target.[Step]
    END
WHEN NOT MATCHED THEN
    INSERT ([Identifier], [Value], [Step], [MaxValue], [IsValueRotationEnabled])
    VALUES (source.[Identifier], @p2, @p2, @p3, @p4)
OUTPUT INSERTED.[Value];";
        private const string SET_VALUE_SQL = @"MERGE [IntegerSequence] WITH (HOLDLOCK) AS target
USING (SELECT @p1 AS [Identifier]) AS source
ON target.[Identifier] = source.[Identifier]
WHEN MATCHED THEN
    UPDATE SET [Value] = @p5
WHEN NOT MATCHED THEN
    INSERT ([Identifier], [Value], [Step], [MaxValue], [IsValueRotationEnabled])
    VALUES (source.[Identifier], @p2, @p2, @p3, @p4);";
        /// <summary>
        /// Deleting a missing name affects no rows and raises no error.
        /// </summary>
        private const string DELETE_SQL = @"DELETE FROM [IntegerSequence] WHERE [Identifier] = @p1";

        /// <summary>
        /// Each call is one MERGE round trip, so the increment and the read cannot be split by
        /// another caller.
        /// </summary>
        public int GetNextValue(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = wrapper.CreateCommand(INSERT_OR_UPDATE_SQL)) {
                    FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);
                    // A null result or a non-int result makes the cast throw
                    // InvalidOperationException.
                    return (int)(command.ExecuteScalar() as int?);
                }
            }
        }

        /// <summary>
        /// The token reaches both command creation and execution, so cancellation can stop either
        /// await.
        /// </summary>
        public async Task<int> GetNextValueAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken)) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = await wrapper.CreateCommandAsync(INSERT_OR_UPDATE_SQL, cancellationToken: cancellationToken)) {
                    FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);
                    return (int)(await command.ExecuteScalarAsync(cancellationToken) as int?);
                }
            }
        }

        /// <summary>
        /// If the name is absent, the requested value is not stored: SetValue("x", 50) on a new
        /// name stores defaultStep, not 50.
        /// </summary>
        public void SetValue(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = wrapper.CreateCommand(SET_VALUE_SQL)) {
                    FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);

                    // @p5 is added after FillParameters because only SET_VALUE_SQL refers to it.
                    var valueParam = command.CreateParameter();
                    valueParam.ParameterName = "@p5";
                    valueParam.Value = value;
                    valueParam.DbType = DbType.Int32;
                    command.Parameters.Add(valueParam);

                    command.ExecuteNonQuery();
                }
            }
        }

        public async Task SetValueAsync(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken)) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = await wrapper.CreateCommandAsync(SET_VALUE_SQL, cancellationToken: cancellationToken)) {
                    FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);

                    var valueParam = command.CreateParameter();
                    valueParam.ParameterName = "@p5";
                    valueParam.Value = value;
                    valueParam.DbType = DbType.Int32;
                    command.Parameters.Add(valueParam);

                    await command.ExecuteNonQueryAsync(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Sets the value to 0, so the next value is Step. For a name not yet stored it inserts
        /// Value = Step instead, because of how SET_VALUE_SQL inserts new rows.
        /// </summary>
        public void Reset(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            SetValue(sequenceName, 0, defaultStep, defaultMaxValue, defaultRotate);
        }
        
        /// <summary>
        /// Returns the task from SetValueAsync directly, so a failure surfaces when the caller
        /// awaits it.
        /// </summary>
        public Task ResetAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken)) {
            return SetValueAsync(sequenceName, 0, defaultStep, defaultMaxValue, defaultRotate, cancellationToken);
        }

        private void FillParameters(System.Data.Common.DbCommand command, string sequenceName, int defaultStep, int defaultMaxValue, bool defaultRotate) {
            var param1 = command.CreateParameter();
            param1.ParameterName = "@p1";
            param1.Value = sequenceName;
            param1.DbType = DbType.String;
            command.Parameters.Add(param1);

            var param2 = command.CreateParameter();
            param2.ParameterName = "@p2";
            param2.Value = defaultStep;
            param2.DbType = DbType.Int32;
            command.Parameters.Add(param2);

            var param3 = command.CreateParameter();
            param3.ParameterName = "@p3";
            param3.Value = defaultMaxValue;
            param3.DbType = DbType.Int32;
            command.Parameters.Add(param3);

            var param4 = command.CreateParameter();
            param4.ParameterName = "@p4";
            param4.Value = defaultRotate;
            param4.DbType = DbType.Boolean;
            command.Parameters.Add(param4);
        }
        
        public void Delete(string sequenceName) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = wrapper.CreateCommand(DELETE_SQL)) {
                    var param1 = command.CreateParameter();
                    param1.ParameterName = "@p1";
                    param1.Value = sequenceName;
                    param1.DbType = DbType.String;
                    command.Parameters.Add(param1);

                    command.ExecuteNonQuery();
                }
            }
        }
        
        /// <summary>
        /// Mirrors Delete, with the token passed to both command creation and execution.
        /// </summary>
        public async Task DeleteAsync(string sequenceName, CancellationToken cancellationToken = default(CancellationToken)) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = await wrapper.CreateCommandAsync(DELETE_SQL, cancellationToken: cancellationToken)) {
                    var param1 = command.CreateParameter();
                    param1.ParameterName = "@p1";
                    param1.Value = sequenceName;
                    param1.DbType = DbType.String;
                    command.Parameters.Add(param1);

                    await command.ExecuteNonQueryAsync(cancellationToken);
                }
            }
        }
    }
}
