/*
 * Keeps integer sequences as rows of an IntegerSequence table keyed by Identifier, each holding
 * its current Value, Step, MaxValue and a rotation flag. Every public method opens its own wrapper
 * from app config and runs one parameterised command. FillParameters binds @p1 to @p4 in the shape
 * the SQL constants share, and the set-value path adds @p5. GetNextValue creates a missing row and
 * advances an existing one in a single upsert, so no separate create step exists, and the async
 * methods mirror the sync ones.
 */
using System.Data;
using VELTETOR.Data;

namespace VELTETOR.Enterprise.Xpo.DB.Sequences
{
	internal class SqliteSequenceGenerator : ISequenceGenerator
	{
		/// <summary>
		/// A new row starts with Value equal to the step, so the first call returns the step. On
		/// conflict, the unqualified columns are the stored row's, so its own Step, MaxValue and
		/// flag apply and the default arguments are ignored. With Step 5, MaxValue 12 and rotation
		/// on, the calls return 5, 10, then 15 &gt; 12 gives 5. With rotation off they return 5,
		/// 10, 15, and after that the value stays 15 because it already exceeds MaxValue. RETURNING
		/// hands the new Value back to ExecuteScalar.
		/// </summary>
		private const string INSERT_OR_UPDATE_SQL =
		"""
		INSERT INTO [IntegerSequence] ([Identifier], [Value], [Step], [MaxValue], [IsValueRotationEnabled])
		VALUES (@p1, @p2, @p2, @p3, @p4)
		ON CONFLICT ([Identifier])
		DO UPDATE SET [Value] = CASE 
		    WHEN [MaxValue] IS NOT NULL AND [Value] > [MaxValue] THEN
		        CASE WHEN [IsValueRotationEnabled] = 1 THEN [Step] ELSE [Value] END
		    WHEN [MaxValue] IS NOT NULL AND [Value] + [Step] > [MaxValue] THEN
		        CASE WHEN [IsValueRotationEnabled] = 1 THEN [Step] ELSE [Value] + [Step] END
		    ELSE [Value] + [Step]
		END
		RETURNING [Value];
		""";

		/// <summary>
		/// A missing row is inserted with the defaults. An existing row only has Value overwritten,
		/// and its Step, MaxValue and flag are kept. Since GetNextValue adds Step before returning,
		/// SetValue("x", 10) with Step 1 makes the next value 11.
		/// </summary>
		private const string SET_VALUE_SQL =
		"""
		INSERT INTO [IntegerSequence] ([Identifier], [Value], [Step], [MaxValue], [IsValueRotationEnabled])
		VALUES (@p1, @p5, @p2, @p3, @p4)
		ON CONFLICT ([Identifier])
		DO UPDATE SET [Value] = @p5;
		""";

		private const string DELETE_SQL =
		"""
		DELETE FROM [IntegerSequence] WHERE [Identifier] = @p1
		""";

		public int GetNextValue(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true)
		{
			using var adoWrapper = AdoWrapperRepository.CreateFromAppConfig();
			using var command = adoWrapper.CreateCommand(INSERT_OR_UPDATE_SQL);
			FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);
			var result = command.ExecuteScalar();

			// ExecuteScalar yields null when no row comes back and DBNull for a NULL column, and
			// neither converts to a sequence value.
			if (result == null || result is DBNull)
			{
				throw new InvalidOperationException("Direct sql returned null or DBNull!");
			}

			// Convert.ToInt32 throws OverflowException if the stored value lies outside the Int32
			// range.
			return Convert.ToInt32(result);
		}

		public async Task<int> GetNextValueAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default)
		{
			using var adoWrapper = AdoWrapperRepository.CreateFromAppConfig();
			using var command = await adoWrapper.CreateCommandAsync(INSERT_OR_UPDATE_SQL, null, cancellationToken);
			FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);
			var result = await command.ExecuteScalarAsync(cancellationToken);

			if (result == null || result is DBNull)
			{
				throw new InvalidOperationException("Direct sql returned null or DBNull!");
			}

			return Convert.ToInt32(result);
		}

		public void SetValue(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true)
		{
			using var adoWrapper = AdoWrapperRepository.CreateFromAppConfig();
			using var command = adoWrapper.CreateCommand(SET_VALUE_SQL);
			FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);

			// @p5 is added after FillParameters because only SET_VALUE_SQL uses it, both as the
			// inserted Value and as the updated one.
			var pValue = command.CreateParameter();
			pValue.ParameterName = "@p5";
			pValue.Value = value;
			pValue.DbType = DbType.Int32;
			command.Parameters.Add(pValue);

			command.ExecuteNonQuery();
		}

		public async Task SetValueAsync(string sequenceName, int value, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default)
		{
			using var adoWrapper = AdoWrapperRepository.CreateFromAppConfig();
			using var command = await adoWrapper.CreateCommandAsync(SET_VALUE_SQL, null, cancellationToken);
			FillParameters(command, sequenceName, defaultStep, defaultMaxValue, defaultRotate);

			var pValue = command.CreateParameter();
			pValue.ParameterName = "@p5";
			pValue.Value = value;
			pValue.DbType = DbType.Int32;
			command.Parameters.Add(pValue);

			await command.ExecuteNonQueryAsync(cancellationToken);
		}

		public void Reset(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true)
		{
			// Storing 0 makes the next GetNextValue return 0 + Step, which is 1 with the default
			// step.
			SetValue(sequenceName, 0, defaultStep, defaultMaxValue, defaultRotate);
		}

		public Task ResetAsync(string sequenceName, int defaultStep = 1, int defaultMaxValue = int.MaxValue, bool defaultRotate = true, CancellationToken cancellationToken = default)
		{
			return SetValueAsync(sequenceName, 0, defaultStep, defaultMaxValue, defaultRotate, cancellationToken);
		}

		private void FillParameters(System.Data.Common.DbCommand command, string sequenceName, int defaultStep, int defaultMaxValue, bool defaultRotate)
		{
			var pIdentifier = command.CreateParameter();
			pIdentifier.ParameterName = "@p1";
			pIdentifier.Value = sequenceName;
			pIdentifier.DbType = DbType.String;
			command.Parameters.Add(pIdentifier);

			var pStep = command.CreateParameter();
			pStep.ParameterName = "@p2";
			pStep.Value = defaultStep;
			pStep.DbType = DbType.Int32;
			command.Parameters.Add(pStep);

			var pMaxValue = command.CreateParameter();
			pMaxValue.ParameterName = "@p3";
			pMaxValue.Value = defaultMaxValue;
			pMaxValue.DbType = DbType.Int32;
			command.Parameters.Add(pMaxValue);

			var pRotate = command.CreateParameter();
			pRotate.ParameterName = "@p4";
			pRotate.Value = defaultRotate ? 1 : 0;
			pRotate.DbType = DbType.Int32;
			command.Parameters.Add(pRotate);
		}

		/// <summary>
		/// Once the row is gone, the next GetNextValue recreates it with the defaults passed at
		/// that call, starting at that step.
		/// </summary>
		public void Delete(string sequenceName)
		{
			using var adoWrapper = AdoWrapperRepository.CreateFromAppConfig();
			using var command = adoWrapper.CreateCommand(DELETE_SQL);
			var pIdentifier = command.CreateParameter();
			pIdentifier.ParameterName = "@p1";
			pIdentifier.Value = sequenceName;
			pIdentifier.DbType = DbType.String;
			command.Parameters.Add(pIdentifier);
			command.ExecuteNonQuery();
		}

		public async Task DeleteAsync(string sequenceName, CancellationToken cancellationToken = default)
		{
			using var adoWrapper = AdoWrapperRepository.CreateFromAppConfig();
			using var command = await adoWrapper.CreateCommandAsync(DELETE_SQL, null, cancellationToken);
			var pIdentifier = command.CreateParameter();
			pIdentifier.ParameterName = "@p1";
			pIdentifier.Value = sequenceName;
			pIdentifier.DbType = DbType.String;
			command.Parameters.Add(pIdentifier);
			await command.ExecuteNonQueryAsync(cancellationToken);
		}
	}
}
