using System.Data.Common;
using VELTETOR.Utils;

namespace VELTETOR;

/// <summary>
/// Extension methods for DbCommands
/// </summary>
public static class DbDataExtension
{
    #region GetDictionary

    /// <summary>
    /// Returns a Dictionary{<see cref="Object"/>, <see cref="Object"/>} of results from a DbCommand
    /// </summary>
    /// <param name="command"></param>
    /// <param name="keyColumnIndex">The index of the column containing the Key fields</param>
    /// <param name="valueColumnIndex">The index of the column containing the Value fields</param>
    /// <returns></returns>
    public static Dictionary<object, object?> GetDictionary(this DbCommand command, int keyColumnIndex = 0, int valueColumnIndex = 1) => GetDictionary<object, object?>(command, keyColumnIndex, valueColumnIndex);

    /// <summary>
    /// Returns a Dictionary{<see cref="Key"/>, <see cref="Value"/>} of results from a DbCommand
    /// </summary>
    /// <param name="command"></param>
    /// <param name="keyColumnIndex">The index of the column containing the Key fields</param>
    /// <param name="valueColumnIndex">The index of the column containing the Value fields</param>
    /// <returns></returns>
    public static Dictionary<Key, Value?> GetDictionary<Key, Value>(this DbCommand command, int keyColumnIndex = 0, int valueColumnIndex = 1)
     where Key : notnull
    {
        // The command's connection must already be open. The using block closes the reader even
        // when a read or Add throws.
        ElrivioArgumentException.ThrowIfNull(command, nameof(command));

        var dict = new Dictionary<Key, Value?>();
        using (var reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                // Column indexes are zero-based positions in the row. A DBNull field read as
                // object comes back as DBNull.Value, not null.
                var key = reader.GetFieldValue<Key>(keyColumnIndex);
                var value = reader.GetFieldValue<Value>(valueColumnIndex);
                // Add, not the indexer, so a key that appears in two rows throws ArgumentException
                // instead of keeping the last value. An empty result gives an empty dictionary.
                dict.Add(key, value);
            }
        }

        return dict;
    }

    /// <inheritdoc cref="GetDictionaryAsync{Key, Value}(DbCommand, int, int, CancellationToken)"/>
    public static Task<Dictionary<object, object?>> GetDictionaryAsync(this DbCommand command, CancellationToken cancellationToken = default)
        => GetDictionaryAsync<object, object?>(command, 0, 1, cancellationToken);

    /// <inheritdoc cref="GetDictionaryAsync{Key, Value}(DbCommand, int, int, CancellationToken)"/>
    public static Task<Dictionary<Key, Value?>> GetDictionaryAsync<Key, Value>(this DbCommand command, CancellationToken cancellationToken = default)
        where Key : notnull
        => GetDictionaryAsync<Key, Value>(command, 0, 1, cancellationToken);

    /// <summary>
    /// Returns a Dictionary{<see cref="Key"/>, <see cref="Value"/>} of results from a DbCommand in a asynchronous way
    /// </summary>
    /// <param name="command"></param>
    /// <param name="keyColumnIndex">The index of the column containing the Key fields</param>
    /// <param name="valueColumnIndex">The index of the column containing the Value fields</param>
    /// <param name="cancellationToken">A cancellation token to cancel the operation</param>
    /// <returns></returns>
    public static async Task<Dictionary<Key, Value?>> GetDictionaryAsync<Key, Value>(this DbCommand command, int keyColumnIndex, int valueColumnIndex, CancellationToken cancellationToken = default)
        where Key : notnull
    {
        // The rules match the synchronous version: the connection must be open, indexes are
        // zero-based and duplicate keys throw. Every step gets the token, so cancelling can stop
        // the query mid-read, and the reader is still disposed.
        ElrivioArgumentException.ThrowIfNull(command, nameof(command));

        var result = new Dictionary<Key, Value?>();
        using (var reader = await command.ExecuteReaderAsync(cancellationToken))
        {
            while (await reader.ReadAsync(cancellationToken))
            {
                var key = await reader.GetFieldValueAsync<Key>(keyColumnIndex, cancellationToken);
                var value = await reader.GetFieldValueAsync<Value>(valueColumnIndex, cancellationToken);
                result.Add(key, value);
            }
        }

        return result;
    }
    #endregion

    #region GetCollection

    /// <summary>
    /// Returns a <see cref="List{T}"/> of results from a DbCommand
    /// </summary>
    /// <param name="command"></param>
    /// <param name="columnIndex">The index of the column containing the field values</param>
    /// <returns></returns>
    public static ICollection<object?> GetCollection(this DbCommand command, int columnIndex = 0)
        => GetCollection<object>(command, columnIndex);

    /// <summary>
    /// Returns a <see cref="List{T}"/> of results from a DbCommand
    /// </summary>
    /// <param name="command"></param>
    /// <param name="columnIndex">The index of the column containing the field values</param>
    /// <returns></returns>
    public static ICollection<T?> GetCollection<T>(this DbCommand command, int columnIndex = 0)
    {
        // Rows are added in the order the reader returns them, and duplicates are kept. No rows
        // gives an empty list, never null.
        var list = new List<T?>();
        using (var reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                var value = reader.GetFieldValue<T>(columnIndex);
                list.Add(value);
            }
        }

        return list;
    }

    /// <inheritdoc cref="GetCollectionAsync{T}(DbCommand, int, CancellationToken)"/>
    public static Task<ICollection<object?>> GetCollectionAsync(this DbCommand command, CancellationToken cancellationToken = default)
       => GetCollectionAsync<object>(command, cancellationToken);

    /// <inheritdoc cref="GetCollectionAsync{T}(DbCommand, int, CancellationToken)"/>
    public static Task<ICollection<object?>> GetCollectionAsync(this DbCommand command, int columnIndex = 0, CancellationToken cancellationToken = default)
        => GetCollectionAsync<object>(command, columnIndex, cancellationToken);

    /// <inheritdoc cref="GetCollectionAsync{T}(DbCommand, int, CancellationToken)"/>
    public static Task<ICollection<T?>> GetCollectionAsync<T>(this DbCommand command, CancellationToken cancellationToken = default)
        => GetCollectionAsync<T>(command, 0, cancellationToken);

    /// <summary>
    /// Returns a <see cref="List{T}"/> of results from a DbCommand in a asynchronous way
    /// </summary>
    /// <param name="command"></param>
    /// <param name="columnIndex">The index of the column containing the field values</param>
    /// <returns></returns>
    public static async Task<ICollection<T?>> GetCollectionAsync<T>(this DbCommand command, int columnIndex = 0, CancellationToken cancellationToken = default)
    {
        // Order and duplicates behave as in GetCollection. Cancelling through the token ends the
        // loop with an exception, and the reader is still disposed.
        var result = new List<T?>();
        using (var reader = await command.ExecuteReaderAsync(cancellationToken))
        {
            while (await reader.ReadAsync(cancellationToken))
            {
                var i = await reader.GetFieldValueAsync<T>(columnIndex, cancellationToken);
                result.Add(i);
            }
        }

        return result;
    }

    #endregion
}
