/*
 * Stores named integer sequences in a PostgreSQL table "IntegerSequence" and advances each one
 * with a single upsert statement, so creating and stepping a row happen inside the database
 * instead of under a lock in the process. Every public method except the Reset pair opens its own
 * wrapper from AdoWrapperRepository.CreateFromAppConfig, builds a command from one of three SQL
 * constants, binds parameters and disposes both afterwards; Reset and ResetAsync delegate to the
 * SetValue pair. Names are matched through public.normalize_ci_ai in both the conflict target and
 * the delete filter. The step, maximum and rotation arguments only take effect when a row is
 * inserted; existing rows keep their stored settings.
 */
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Data;

namespace VELTETOR.Enterprise.Xpo.DB.Sequences {

    internal class PostgresSequenceGenerator : ISequenceGenerator {
        private const string INSERT_OR_UPDATE_SQL = @"INSERT INTO ""IntegerSequence"" (""Identifier"", ""Value"", ""Step"", ""MaxValue"", ""IsValueRotationEnabled"")
VALUES (@p1, @p2, @p2, @p3, @p4)
ON CONFLICT (public.normalize_ci_ai(""Identifier""))
DO UPDATE SET ""Value"" = CASE 
    WHEN ""IntegerSequence"".""MaxValue"" IS NOT NULL AND ""IntegerSequence"".""Value"" > ""IntegerSequence"".""MaxValue"" THEN
        CASE WHEN ""IntegerSequence"".""IsValueRotationEnabled"" = TRUE THEN ""IntegerSequence"".""Step"" ELSE ""IntegerSequence"".""Value"" END
    WHEN ""IntegerSequence"".""MaxValue"" IS NOT NULL AND ""IntegerSequence"".""Value"" + ""IntegerSequence"".""Step"" > ""IntegerSequence"".""MaxValue"" THEN
        CASE WHEN ""IntegerSequence"".""IsValueRotationEnabled"" = TRUE THEN ""IntegerSequence"".""Step"" ELSE ""IntegerSequence"".""Value"" + ""IntegerSequence"".""Step"" END
    ELSE ""IntegerSequence"".""Value"" + ""IntegerSequence"".""Step""
END
RETURNING ""Value"";";
        private const string SET_VALUE_SQL = @"INSERT INTO ""IntegerSequence"" (""Identifier"", ""Value"", ""Step"", ""MaxValue"", ""IsValueRotationEnabled"")
VALUES (@p1, @p5, @p2, @p3, @p4)
ON CONFLICT (public.normalize_ci_ai(""Identifier""))
DO UPDATE SET ""Value"" = @p5;";
        /// <summary>
        /// Both sides go through normalize_ci_ai, so the delete matches rows the same way the
        /// conflict target of the upserts does.
        /// </summary>
        private const string DELETE_SQL = @"DELETE FROM ""IntegerSequence"" WHERE public.normalize_ci_ai(""Identifier"") = public.normalize_ci_ai(@p1)";

        /// <summary>
        /// RETURNING makes the new Value the scalar; if that is not a boxed int, the as-cast gives
        /// null and the int conversion throws InvalidOperationException.
        /// </summary>
        public int GetNextValue(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = wrapper.CreateCommand(INSERT_OR_UPDATE_SQL)) {
                    FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);
                    return (int)(command.ExecuteScalar() as int?);
                }
            }
        }

        /// <summary>
        /// Async counterpart of GetNextValue; the token is passed to both command creation and
        /// execution.
        /// </summary>
        public async Task<int> GetNextValueAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken)) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = await wrapper.CreateCommandAsync(INSERT_OR_UPDATE_SQL, cancellationToken: cancellationToken)) {
                    FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);
                    return (int)(await command.ExecuteScalarAsync(cancellationToken) as int?);
                }
            }
        }

        public void SetValue(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            using (var wrapper = AdoWrapperRepository.CreateFromAppConfig()) {
                using (var command = wrapper.CreateCommand(SET_VALUE_SQL)) {
                    FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);

                    var valueParam = command.CreateParameter();
                    valueParam.ParameterName = "@p5";
                    valueParam.Value = value;
                    valueParam.DbType = DbType.Int32;
                    command.Parameters.Add(valueParam);

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Async counterpart of SetValue with the same parameter order; the token reaches creation
        /// and execution.
        /// </summary>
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
        /// Stores 0 through SetValue, so an existing row keeps its step and limit settings and the
        /// next GetNextValue normally returns Step.
        /// </summary>
        public void Reset(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true) {
            SetValue(sequenceName, 0, defaultStep, defaultMaxValue, defaultRotate);
        }
        
        public Task ResetAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default(CancellationToken)) {
            return SetValueAsync(sequenceName, 0, defaultStep, defaultMaxValue, defaultRotate, cancellationToken);
        }

        private void FillParameters(System.Data.Common.DbCommand command, string sequenceName, int defaultStep, int defaultMaxValue, bool defaultRotate) {
            var param1 = command.CreateParameter();
            param1.ParameterName = "@p1";
            param1.Value = sequenceName;
            // The name is inserted as given; only the conflict check and the delete filter apply
            // normalize_ci_ai to it.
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
        /// Async counterpart of Delete, with the token passed to command creation and execution.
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
