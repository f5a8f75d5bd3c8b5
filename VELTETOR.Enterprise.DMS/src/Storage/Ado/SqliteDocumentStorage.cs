/*
 * Supplies SQLite statements to the AdoDocumentStorage base for the DMS_Storage_FileData table:
 * schema create, drop, detection and validation, a replacing insert, and statements that select,
 * delete or update rows by a list of ids. Ids bind in order as @P1 to @Pn, and the retention mark
 * takes @P(n+1).
 */
using VELTETOR.Utils.Configuration;
using System;
using System.Data.Common;
using System.Text;

namespace VELTETOR.Enterprise.DMS.Storage.Ado;

public class SqliteDocumentStorage : AdoDocumentStorage
{
    public override DocumentStorageType StorageType => DocumentStorageType.Sqlite;

    public SqliteDocumentStorage(ConnectionString connectionString) : base(connectionString)
    {
    }

    /// <summary>
    /// SQLite has no dedicated date type, so RetentionCheckRequested is TEXT. The cutoff query
    /// therefore compares the values as text.
    /// </summary>
    protected override string GenerateCreateSchemaSql() => @"
CREATE TABLE [DMS_Storage_FileData] (
    Id TEXT PRIMARY KEY,
    Content BLOB NOT NULL,
    Thumbnail BLOB NULL,
    RetentionCheckRequested TEXT NULL
);

CREATE INDEX ix_DMS_Storage_FileData_RetentionCheckRequested 
    ON [DMS_Storage_FileData] (RetentionCheckRequested);";

    protected override string GenerateDropSchemaSql() => @"DROP TABLE [DMS_Storage_FileData];";

    /// <summary>
    /// Returns 1 when a table of this name is in sqlite_master and 0 when it is not.
    /// </summary>
    protected override string GenerateTableExistsSql() => @"
SELECT COUNT(*)
FROM sqlite_master
WHERE type='table' AND name='DMS_Storage_FileData';";

    /// <summary>
    /// Returns one row whose validation_errors column joins one message per failed column check. It
    /// is an empty string when all three pass, and unlike the other backends no error is raised. A
    /// missing Thumbnail column, for example, gives 'Column Thumbnail must be BLOB NULL. '.
    /// </summary>
    protected override string GenerateValidateExistingDatabaseSql() => @"
SELECT 
    CASE 
        WHEN (
            SELECT COUNT(*) 
            FROM pragma_table_info('DMS_Storage_FileData') 
            WHERE name = 'Id' AND type = 'TEXT' AND pk = 1 AND [notnull] = 1
        ) = 0 THEN 'Column Id must be TEXT NOT NULL PRIMARY KEY. '
        ELSE ''
    END ||
    CASE 
        WHEN (
            SELECT COUNT(*) 
            FROM pragma_table_info('DMS_Storage_FileData') 
            WHERE name = 'Content' AND type = 'BLOB' AND [notnull] = 1
        ) = 0 THEN 'Column Content must be BLOB NOT NULL. '
        ELSE ''
    END ||
    CASE 
        WHEN (
            SELECT COUNT(*) 
            FROM pragma_table_info('DMS_Storage_FileData') 
            WHERE name = 'Thumbnail' AND type = 'BLOB' AND [notnull] = 0
        ) = 0 THEN 'Column Thumbnail must be BLOB NULL. '
        ELSE ''
    END as validation_errors;";

    /// <summary>
    /// INSERT OR REPLACE deletes any row with the same Id and inserts a new one. Re-saving a hash
    /// therefore resets its RetentionCheckRequested to NULL.
    /// </summary>
    protected override string GenerateInsertSql() => @"INSERT OR REPLACE INTO [DMS_Storage_FileData] 
([Id], [Content], [Thumbnail])
VALUES (@P1, @P2, @P3);";

    protected override string GenerateSelectContentSql(int parameterCount)
    {
        return GenerateSelectSql(parameterCount, COLUMN_CONTENT_NAME);
    }
    protected override string GenerateSelectThumbnailSql(int parameterCount)
    {
        return GenerateSelectSql(parameterCount, COLUMN_THUMBNAIL_NAME);
    }

    private string GenerateSelectSql(int parameterCount, string columnName)
    {
        if (parameterCount == 0 || parameterCount > 999)
        {
            throw new InvalidOperationException("Invalid parameter count! Parameter count must be in range of 1-999!");
        }
        StringBuilder sb = new StringBuilder(100);
        sb.Append($"SELECT [{COLUMN_ID_NAME}], [{columnName}] FROM [{TABLE_NAME}] WHERE [{COLUMN_ID_NAME}] ");
        if (parameterCount == 1)
        {
            sb.Append("= @P1");
        }
        else
        {
            sb.Append("IN (");
            for (int i = 0; i < parameterCount; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }

                sb.Append('@');
                sb.Append('P');
                sb.Append(i + 1);
            }
            sb.Append(')');
        }
        sb.Append(" LIMIT ");
        sb.Append(parameterCount);
        return sb.ToString();
    }

    protected override string CreateParameterName(int index)
    {
        return $"P{index}";
    }

    protected override string GenerateDeleteDataSql(int parameterCount)
    {
        StringBuilder sb = new StringBuilder(100);
        sb.Append("DELETE FROM [DMS_Storage_FileData] WHERE [Id] ");
        if (parameterCount == 1)
        {
            sb.Append("= @P1");
        }
        else
        {
            sb.Append("IN (");
            for (int i = 0; i < parameterCount; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }

                sb.Append('@');
                sb.Append('P');
                sb.Append(i + 1);
            }
            sb.Append(')');
        }
        return sb.ToString();
    }

    protected override string GenerateGetDataForRetentionCheckSql() => @"SELECT [Id] FROM [DMS_Storage_FileData] WHERE [RetentionCheckRequested] IS NOT NULL AND [RetentionCheckRequested] <= @P1";

    /// <summary>
    /// Clears the mark on the listed ids so later cutoff queries skip them.
    /// </summary>
    protected override string GenerateClearRetentionRequestSql(int parameterCount)
    {
        StringBuilder sb = new StringBuilder(100);
        sb.Append("UPDATE [DMS_Storage_FileData] SET [RetentionCheckRequested] = NULL WHERE [Id] ");
        if (parameterCount == 1)
        {
            sb.Append("= @P1");
        }
        else
        {
            sb.Append("IN (");
            for (int i = 0; i < parameterCount; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }

                sb.Append('@');
                sb.Append('P');
                sb.Append(i + 1);
            }
            sb.Append(')');
        }
        return sb.ToString();
    }

    protected override string GenerateMarkForRetentionCheckSql(int parameterCount)
    {
        StringBuilder sb = new StringBuilder(100);
        sb.Append($"UPDATE [{TABLE_NAME}] SET [{COLUMN_RETENTION_CHECK_NAME}] = @P{parameterCount + 1} WHERE [{COLUMN_ID_NAME}] ");
        if (parameterCount == 1)
        {
            sb.Append("= @P1");
        }
        else
        {
            sb.Append("IN (");
            for (int i = 0; i < parameterCount; i++)
            {
                if (i > 0)
                {
                    sb.Append(", ");
                }

                sb.Append('@');
                sb.Append('P');
                sb.Append(i + 1);
            }
            sb.Append(')');
        }
        return sb.ToString();
    }
}
