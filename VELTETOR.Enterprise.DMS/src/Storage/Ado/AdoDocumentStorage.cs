/*
 * Stores document content and an optional thumbnail as binary rows keyed by content hash in a
 * relational database, reached through an ADO wrapper. Derived classes supply the dialect-specific
 * SQL through the Generate* methods. Every public operation opens its own wrapper from
 * ConnectionString, builds a command whose parameters are named by CreateParameterName with
 * 1-based indexes, and runs it. Retention runs in stages: hashes are flagged with a shared UTC
 * timestamp, flagged hashes older than an interval are listed, and the caller's verdict per hash
 * either deletes the row or clears its flag. Large content can also be streamed in fixed-size
 * chunks.
 */
using System.Data;
using System.Data.Common;
using VELTETOR.Data;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.DMS.Storage.Ado {

	/// <summary>
	/// Derived SQL must use placeholders that match CreateParameterName in number and order,
	/// because the base class binds values purely by 1-based position.
	/// </summary>
	public abstract class AdoDocumentStorage : IDocumentStorage {

		/// <summary>
		/// These names are shared with derived SQL generators; the base class reads results only by
		/// column ordinal, never by these names.
		/// </summary>
		protected const string TABLE_NAME = "DMS_Storage_FileData";
		protected const string COLUMN_THUMBNAIL_NAME = "Thumbnail";
		protected const string COLUMN_CONTENT_NAME = "Content";
		protected const string COLUMN_RETENTION_CHECK_NAME = "RetentionCheckRequested";
		protected const string COLUMN_ID_NAME = "Id";

		public abstract DocumentStorageType StorageType { get; }

		/// <summary>
		/// The scalar it returns is read as an Int32, and any value above zero means the table is
		/// present.
		/// </summary>
		protected abstract string GenerateTableExistsSql();

		/// <summary>
		/// This runs only when the table already exists, and any exception from it is rethrown as
		/// an invalid-schema error, so it must fail when the existing layout does not match.
		/// </summary>
		protected abstract string GenerateValidateExistingDatabaseSql();

		protected abstract string GenerateCreateSchemaSql();

		protected abstract string GenerateDropSchemaSql();

		/// <summary>
		/// Placeholder 1 receives the hash, 2 the content and 3 the thumbnail, in exactly that
		/// order.
		/// </summary>
		protected abstract string GenerateInsertSql();

		/// <summary>
		/// It must take placeholders 1..parameterCount; single reads and streaming take bytes from
		/// result ordinal 1, and the synchronous dictionary read takes the key from ordinal 0.
		/// </summary>
		protected abstract string GenerateSelectContentSql(int parameterCount);

		protected abstract string GenerateSelectThumbnailSql(int parameterCount);

		/// <summary>
		/// For N hashes it must reference placeholders 1..N for the hashes and N+1 for the
		/// timestamp.
		/// </summary>
		protected abstract string GenerateMarkForRetentionCheckSql(int parameterCount);

		/// <summary>
		/// Placeholder 1 carries the UTC cutoff, and the query must return one column of hashes.
		/// </summary>
		protected abstract string GenerateGetDataForRetentionCheckSql();

		protected abstract string GenerateClearRetentionRequestSql(int parameterCount);

		protected abstract string GenerateDeleteDataSql(int parameterCount);

		public ConnectionString ConnectionString { get; }

		public AdoDocumentStorage(ConnectionString connectionString) {
			this.ConnectionString = connectionString;
		}

		/// <summary>
		/// Creates the database if it is missing, then checks for the table. If the table exists,
		/// the schema is validated and the method returns; otherwise the schema is created. On a
		/// fresh server this runs EnsureDatabase, the table count comes back 0, and CreateSchema
		/// runs.
		/// </summary>
		public void EnsureStorage() {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			if (!ado.DatabaseExists()) {
				ado.EnsureDatabase();
			}
			var sql = GenerateTableExistsSql();
			if (ado.GetScalarInt32(sql) > 0) {
				sql = GenerateValidateExistingDatabaseSql();
				try {
					ado.ExecuteNonQuery(sql);
					return; // Everything is OK
				} catch (Exception ex) {
					// The message carries the connection string without its provider prefix, and
					// the original failure is kept as the inner exception.
					throw new InvalidOperationException($"Invalid DocumentStorage (DMS) schema in the ADO database! ConnectionString: {ConnectionString.ValueWithoutXpoProvider}", ex);
				}
			}

			// Create schema
			CreateSchema();
		}

		/// <summary>
		/// Does nothing when the database is absent. When the key matches the main connection
		/// string by ordinal comparison, only the generated drop SQL runs and the mode is ignored,
		/// which leaves the rest of the shared database alone. Otherwise Lite drops the schema and
		/// Full drops the whole database.
		/// </summary>
		public void DropStorage(DocumentStorageDropMode mode) {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			if (ado.DatabaseExists()) {
				if (string.Equals(ConnectionString.Key, AppConfigManager.GetMainDatabaseConnectionString().Key, StringComparison.Ordinal)) {
					// In the main database, only delete the schema
					var sql = GenerateDropSchemaSql();
					ado.ExecuteNonQuery(sql);
				} else if (mode == DocumentStorageDropMode.Lite) {
					// Delete the schema
					ado.DropSchema();
				} else if (mode == DocumentStorageDropMode.Full) {
					// Delete the database
					ado.DropDatabase();
				} else {
					// Any mode other than Lite or Full ends up here, so new enum members need a
					// branch.
					throw ElrivioNotSupportedException.Create(mode);
				}
			}
		}

		/// <summary>
		/// This opens a wrapper separate from the caller's, and that wrapper may still be open in
		/// EnsureStorage.
		/// </summary>
		private void CreateSchema() {          
			string sql = GenerateCreateSchemaSql();
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			ado.ExecuteNonQuery(sql);
		}

		/// <summary>
		/// A null thumbnail is bound as DBNull, so the column is stored as NULL rather than as an
		/// empty array. Both binary parameters set DbType.Binary explicitly.
		/// </summary>
		public void SaveData(string contentHash, byte[] content, byte[]? thumbnail = null) {
			string sql = GenerateInsertSql();
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			using var command = ado.CreateCommand(sql);
			var parameter = command.CreateParameter();
			parameter.ParameterName = CreateParameterName(1);
			parameter.Value = contentHash;   // -- @Id
			command.Parameters.Add(parameter);
			parameter = command.CreateParameter();
			parameter.ParameterName = CreateParameterName(2);
			parameter.Value = content;       // -- @Content
			parameter.DbType = DbType.Binary;
			command.Parameters.Add(parameter);
			parameter = command.CreateParameter();
			parameter.ParameterName = CreateParameterName(3);
			// The cast to object is needed so the ?? operator can mix a byte array with DBNull.
			parameter.Value = thumbnail ?? (object)DBNull.Value; // -- @Thumbnail
			parameter.DbType = DbType.Binary;
			command.Parameters.Add(parameter);
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Lists of up to 1500 hashes go out as one command with N+1 parameters. Longer lists are
		/// sliced, for example 3200 hashes become chunks of 1500, 1500 and 200, all on one wrapper.
		/// Each chunk is a separate command, so a failure partway leaves earlier chunks marked. An
		/// empty list still runs, with the timestamp at placeholder 1.
		/// </summary>
		public void MarkDataForRetentionCheck(ICollection<string> contentHashList) {
			// The timestamp is captured once, so every chunk records the same moment.
			var utcNow = DateTimeProvider.UtcNow;
			// SQL Server has a limit of 2100 parameters per query, so we split the hash list in chunks
			const int chunkSize = 1500;
			if (contentHashList.Count <= chunkSize) {
				string sql = GenerateMarkForRetentionCheckSql(contentHashList.Count);
				using (var ado = AdoWrapperRepository.Create(ConnectionString))
				using (var command = CreateCommandWithParameters(ado, sql, contentHashList)) {
					var parameter = command.CreateParameter();
					parameter.ParameterName = CreateParameterName(contentHashList.Count + 1); // 1-based index
					parameter.Value = utcNow; // Use the same value for all contents
					command.Parameters.Add(parameter);
					command.ExecuteNonQuery();
					return;
				}
			}

			// The array is reused when the caller already passed one, which avoids a copy.
			var array = contentHashList as string[] ?? contentHashList.ToArray();
			var span = array.AsSpan();
			var startIndex = 0;
			var endIndex = array.Length;
			using (var ado = AdoWrapperRepository.Create(ConnectionString)) {
				while (startIndex < endIndex) {
					Span<string> subList;
					// Only the last chunk can be shorter: with 3200 items at startIndex 3000, 4500
					// exceeds 3200, so the remaining 200 are taken.
					if (startIndex + chunkSize > endIndex) {
						subList = span[startIndex..];
					}
					else {
						subList = span.Slice(startIndex, chunkSize);
					}
					string sql = GenerateMarkForRetentionCheckSql(subList.Length);
					using (var command = CreateCommandWithParameters(ado, sql, subList)) {
						var parameter = command.CreateParameter();
						parameter.ParameterName = CreateParameterName(subList.Length + 1); // 1-based index
						parameter.Value = utcNow; // Use the same value for all contents
						command.Parameters.Add(parameter);
						command.ExecuteNonQuery();
					}
					startIndex += chunkSize;
				}
			}
		}

		/// <summary>
		/// This mirrors MarkDataForRetentionCheck, with the same chunk boundaries and the same
		/// shared timestamp, but executes asynchronously and honours cancellation.
		/// </summary>
		public async Task MarkDataForRetentionCheckAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default) {
			var utcNow = DateTimeProvider.UtcNow;
			// SQL Server has a limit of 2100 parameters per query, so we split the hash list in chunks
			const int chunkSize = 1500;
			if (contentHashList.Count <= chunkSize) {
				string sql = GenerateMarkForRetentionCheckSql(contentHashList.Count);
				using (var ado = AdoWrapperRepository.Create(ConnectionString))
				using (var command = CreateCommandWithParameters(ado, sql, contentHashList)) {
					var parameter = command.CreateParameter();
					parameter.ParameterName = CreateParameterName(contentHashList.Count + 1); // 1-based index
					parameter.Value = utcNow; // Use the same value for all contents
					command.Parameters.Add(parameter);
					await command.ExecuteNonQueryAsync(cancellationToken);
					return;
				}
			}

			// Here the chunks are copied into arrays instead of kept as Span slices, because a Span
			// cannot be held across an await.
			var array = contentHashList as string[] ?? contentHashList.ToArray();
			var startIndex = 0;
			var endIndex = array.Length;
			using (var ado = AdoWrapperRepository.Create(ConnectionString)) {
				while (startIndex < endIndex) {
					// The null! value is only a placeholder; both branches below assign a real
					// array.
					string[] subList = null!;
					if ((startIndex + chunkSize) > endIndex) {
						subList = array.AsSpan(startIndex).ToArray();
					}
					else {
						subList = array.AsSpan(startIndex, chunkSize).ToArray();
					}
					string sql = GenerateMarkForRetentionCheckSql(subList.Length);
					using (var command = CreateCommandWithParameters(ado, sql, subList)) {
						var parameter = command.CreateParameter();
						parameter.ParameterName = CreateParameterName(subList.Length + 1); // 1-based index
						parameter.Value = utcNow; // Use the same value for all contents
						command.Parameters.Add(parameter);
						await command.ExecuteNonQueryAsync(cancellationToken);
					}
					startIndex += chunkSize;
				}
			}
		}

		/// <summary>
		/// The cutoff is local Now moved back by retentionInterval and then converted to UTC for
		/// placeholder 1. maxCount is applied with Take after the whole collection has been read,
		/// not inside the SQL.
		/// </summary>
		public async Task<ICollection<string>> GetDataRetentionCheckAsync(TimeSpan retentionInterval, int maxCount = 1000, CancellationToken cancellationToken = default) {
			DateTime date = VELTETOR.Utils.DateTimeProvider.Now.Add(VELTETOR.Utils.TimeSpanUtils.ToNegative(retentionInterval));
			string sql = GenerateGetDataForRetentionCheckSql();
			using (var ado = AdoWrapperRepository.Create(ConnectionString))
			using (var command = await ado.CreateCommandAsync(sql, null, cancellationToken)) {
				var parameter = command.CreateParameter();
				parameter.ParameterName = CreateParameterName(1);
				parameter.Value = date.ToUniversalTime();
				command.Parameters.Add(parameter);
				return (await command.GetCollectionAsync<string>(cancellationToken)).Take(maxCount).ToList();
			}
		}

		/// <summary>
		/// Entries with a true value are deleted and entries with a false value have their
		/// retention flag cleared. Each list flushes as soon as it reaches 1500 entries, and any
		/// remainder is forced out at the end. For example, 3100 true entries produce deletes of
		/// 1500, 1500 and 100. Batch membership follows the dictionary's enumeration order, and
		/// each flush opens its own wrapper.
		/// </summary>
		public async Task HandleDataRetentionCheckAsync(Dictionary<string, bool> result, CancellationToken cancellationToken = default) {
			var deleteDataList = new List<string>(result.Count); // Process results for deleted data
			var clearRetentionList = new List<string>(result.Count); // Process results for retention check completed
			async Task ProcesssDeleteDataAsync(bool force = false) {
				// SQL Server has a limit of 2100 parameters per query, so we split the hash list in chunks
				const int chunkSize = 1500;
				// Because && binds tighter than ||, a forced flush of an empty list runs nothing,
				// while a full list flushes even when force is not set.
				if (force && deleteDataList.Count > 0 || deleteDataList.Count >= chunkSize) {
					string sql = GenerateDeleteDataSql(deleteDataList.Count);
					using (var ado = AdoWrapperRepository.Create(ConnectionString))
					using (var command = CreateCommandWithParameters(ado, sql, deleteDataList)) {
						await command.ExecuteNonQueryAsync(cancellationToken);
					}
					// The list is cleared only after the command succeeds, so an exception
					// propagates with the pending hashes still buffered.
					deleteDataList.Clear();
				}
			}
			async Task ProcessClearRetentionAsync(bool force = false) {
				// SQL Server has a limit of 2100 parameters per query, so we split the hash list in chunks
				const int chunkSize = 1500;
				if (force && clearRetentionList.Count > 0 || clearRetentionList.Count >= chunkSize) {
					string sql = GenerateClearRetentionRequestSql(clearRetentionList.Count);
					using (var ado = AdoWrapperRepository.Create(ConnectionString))
					using (var command = CreateCommandWithParameters(ado, sql, clearRetentionList)) {
						await command.ExecuteNonQueryAsync(cancellationToken);
					}
					clearRetentionList.Clear();
				}
			}

			foreach (var kv in result) {
				if (kv.Value) {
					deleteDataList.Add(kv.Key);
					await ProcesssDeleteDataAsync();
				}
				else {
					clearRetentionList.Add(kv.Key);
					await ProcessClearRetentionAsync();
				}
			}
			// Process the remaining lists
			await ProcesssDeleteDataAsync(true);
			await ProcessClearRetentionAsync(true);
		}

		/// <summary>
		/// Returns null when no row matches, and an empty array when a row exists but its value is
		/// not a byte array.
		/// </summary>
		public byte[]? GetContent(string contentHash) {
			string sql = GenerateSelectContentSql(1);
			return FindBytesCore(sql, contentHash.ToEnumerable());
		}

		/// <summary>
		/// A null or empty list returns an empty dictionary without touching the database.
		/// Otherwise all hashes go into one query with no chunking, and missing hashes come back as
		/// null entries.
		/// </summary>
		public Dictionary<string, byte[]?> GetContents(ICollection<string> contentHashList) {
			if (contentHashList == null || contentHashList.Count == 0)
				return new Dictionary<string, byte[]?>();

			string sql = GenerateSelectContentSql(contentHashList.Count);
			var dictionary = FindDictionaryCore(sql, contentHashList);
			return ConvertDictionary(dictionary, contentHashList);
		}

		public Task<byte[]?> GetContentAsync(string contentHash, CancellationToken cancellationToken = default) {
			string sql = GenerateSelectContentSql(1);
			return FindBytesCoreAsync(sql, contentHash.ToEnumerable(), cancellationToken);
		}

		public async Task<Dictionary<string, byte[]?>> GetContentsAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default) {
			if (contentHashList == null || contentHashList.Count == 0)
				return new Dictionary<string, byte[]?>();

			string sql = GenerateSelectContentSql(contentHashList.Count);
			var dictionary = await FindDictionaryCoreAsync(sql, contentHashList, cancellationToken);
			return ConvertDictionary(dictionary, contentHashList);
		}

		public byte[]? GetThumbnail(string contentHash) {
			string sql = GenerateSelectThumbnailSql(1);
			return FindBytesCore(sql, contentHash.ToEnumerable());
		}

		public Dictionary<string, byte[]?> GetThumbnails(ICollection<string> contentHashList) {
			if (contentHashList == null || contentHashList.Count == 0)
				return new Dictionary<string, byte[]?>();

			string sql = GenerateSelectThumbnailSql(contentHashList.Count);
			var dictionary = FindDictionaryCore(sql, contentHashList);
			return ConvertDictionary(dictionary, contentHashList);
		}

		public Task<byte[]?> GetThumbnailAsync(string contentHash, CancellationToken cancellationToken = default) {
			string sql = GenerateSelectThumbnailSql(1);
			return FindBytesCoreAsync(sql, contentHash.ToEnumerable(), cancellationToken);
		}

		public async Task<Dictionary<string, byte[]?>> GetThumbnailsAsync(ICollection<string> contentHashList, CancellationToken cancellationToken = default) {
			if (contentHashList == null || contentHashList.Count == 0)
				return new Dictionary<string, byte[]?>();

			string sql = GenerateSelectThumbnailSql(contentHashList.Count);
			var dictionary = await FindDictionaryCoreAsync(sql, contentHashList, cancellationToken);
			return ConvertDictionary(dictionary, contentHashList);
		}

		protected virtual string CreateParameterName(int index) {
			return $"@p{index}";
		}

		/// <summary>
		/// Values are numbered from 1 in enumeration order. If binding throws, the command is
		/// disposed before rethrowing, because the caller's using statement has not yet taken
		/// ownership.
		/// </summary>
		private DbCommand CreateCommandWithParameters(IAdoWrapper ado, string sql, IEnumerable<string> parameters) {
			var command = ado.CreateCommand(sql);
			try {
				int index = 0;
				foreach (var item in parameters) {
					index++;
					var parameter = command.CreateParameter();
					parameter.ParameterName = CreateParameterName(index);
					parameter.Value = item;
					command.Parameters.Add(parameter);
				}
			}
			catch {
				command?.Dispose();
				throw;
			}
			return command;
		}

		/// <summary>
		/// This overload lets the synchronous chunking bind a slice directly, without copying it to
		/// an array.
		/// </summary>
		private DbCommand CreateCommandWithParameters(IAdoWrapper ado, string sql, Span<string> parameters) {
			var command = ado.CreateCommand(sql);
			try {
				int index = 0;
				foreach (var item in parameters) {
					index++;
					var parameter = command.CreateParameter();
					parameter.ParameterName = CreateParameterName(index);
					parameter.Value = item;
					command.Parameters.Add(parameter);
				}
			}
			catch {
				command?.Dispose();
				throw;
			}
			return command;
		}

		/// <summary>
		/// Reads result ordinal 1. The Count check separates the two outcomes: no row gives null,
		/// while a row whose value is not bytes, such as DBNull, gives an empty array.
		/// </summary>
		private byte[]? FindBytesCore(string sql, IEnumerable<string> parameters) {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			using var command = CreateCommandWithParameters(ado, sql, parameters);
			var result = command.GetCollection(1);
			if (result.Count > 0) {
				return result.FirstOrDefault() as byte[] ?? Array.Empty<byte>();
			}
			return null;
		}

		/// <summary>
		/// Keys come from ordinal 0 and values from ordinal 1; ConvertDictionary then types them.
		/// </summary>
		private Dictionary<object, object> FindDictionaryCore(string sql, IEnumerable<string> parameters) {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			using var command = CreateCommandWithParameters(ado, sql, parameters);
			return command.GetDictionary(0, 1);
		}

		private async Task<byte[]?> FindBytesCoreAsync(string sql, IEnumerable<string> parameters, CancellationToken cancellationToken = default) {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			using var command = CreateCommandWithParameters(ado, sql, parameters);
			var result = await command.GetCollectionAsync(1, cancellationToken);
			if (result.Count > 0) {
				return result.FirstOrDefault() as byte[] ?? Array.Empty<byte>();
			}
			return null;
		}

		/// <summary>
		/// The default batch size of 2097152 bytes is 2 MiB.
		/// </summary>
		public IEnumerable<ReadOnlyMemory<byte>> GetContentBatch(string contentHash, int batchSize = 2097152) { // 2048 KB
			string sql = GenerateSelectContentSql(1);
			return FindBytesBatchCore(sql, batchSize, contentHash.ToEnumerable());
		}

		public IAsyncEnumerable<ReadOnlyMemory<byte>> GetContentBatchAsync(string contentHash, int batchSize = 2097152, CancellationToken cancellationToken = default) { // 2048 KB
			string sql = GenerateSelectContentSql(1);
			return FindBytesBatchCoreAsync(sql, batchSize, contentHash.ToEnumerable(), cancellationToken);
		}

		/// <summary>
		/// A single buffer is reused, so each yielded memory is overwritten by the next read;
		/// consumers must copy or finish with it before advancing. With 5 MiB of content and a 2
		/// MiB buffer, the chunks are 2, 2 and 1 MiB. The connection and reader stay open until
		/// enumeration ends or is disposed, and nothing runs until enumeration starts.
		/// </summary>
		private async IAsyncEnumerable<ReadOnlyMemory<byte>> FindBytesBatchCoreAsync(string sql, int batchSize, IEnumerable<string> parameters, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default) {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			using var command = CreateCommandWithParameters(ado, sql, parameters);
			var buffer = new byte[batchSize];
			long bytesRead = 0;
			long dataIndex;
			using (var reader = await command.ExecuteReaderAsync(cancellationToken)) {
				// The offset restarts for each row, so multiple rows would be streamed back to
				// back.
				while (await reader.ReadAsync(cancellationToken)) {
					bytesRead = 0;
					dataIndex = 0;

					// The cast to int is safe because GetBytes never returns more than
					// buffer.Length.
					while ((bytesRead = reader.GetBytes(1, dataIndex, buffer, 0, buffer.Length)) > 0) {
						yield return new ReadOnlyMemory<byte>(buffer, 0, (int)bytesRead);
						dataIndex += bytesRead;
					}
				}
			}
		}

		/// <summary>
		/// This is the synchronous counterpart of FindBytesBatchCoreAsync, with the same shared
		/// buffer and the same deferred execution.
		/// </summary>
		private IEnumerable<ReadOnlyMemory<byte>> FindBytesBatchCore(string sql, int batchSize, IEnumerable<string> parameters) {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			using var command = CreateCommandWithParameters(ado, sql, parameters);
			var buffer = new byte[batchSize];
			long bytesRead = 0;
			long dataIndex;
			using (var reader = command.ExecuteReader()) {
				while (reader.Read()) {
					bytesRead = 0;
					dataIndex = 0;

					while ((bytesRead = reader.GetBytes(1, dataIndex, buffer, 0, buffer.Length)) > 0) {
						yield return new ReadOnlyMemory<byte>(buffer, 0, (int)bytesRead);
						dataIndex += bytesRead;
					}
				}
			}
		}

		private async Task<Dictionary<object, object>> FindDictionaryCoreAsync(string sql, IEnumerable<string> parameters, CancellationToken cancellationToken = default) {
			using var ado = AdoWrapperRepository.Create(ConnectionString);
			using var command = CreateCommandWithParameters(ado, sql, parameters);
			return await command.GetDictionaryAsync(cancellationToken);
		}

		/// <summary>
		/// Only string keys are kept, and non-byte values become empty arrays. Requested hashes
		/// with no row are then added as null. For example, a request for a and b where only a has
		/// bytes yields {a: bytes, b: null}. Duplicate requested hashes are harmless because of the
		/// ContainsKey check.
		/// </summary>
		private Dictionary<string, byte[]?> ConvertDictionary(Dictionary<object, object> dictionary, IEnumerable<string> parameters) {
			var result = new Dictionary<string, byte[]?>(dictionary.Count);
			foreach (var kv in dictionary) {
				if (kv.Key is string key) {
					if (kv.Value is byte[] bytes) {
						result.Add(key, bytes);
					}
					else {
						result.Add(key, Array.Empty<byte>());
					}
				}
			}

			foreach (var key in parameters) {
				if (!result.ContainsKey(key)) {
					result[key] = null;
				}
			}
			return result;
		}

	}
}
