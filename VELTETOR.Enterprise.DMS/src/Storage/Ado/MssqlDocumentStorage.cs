/*
 * Supplies SQL Server statements to the AdoDocumentStorage base: creating, dropping, detecting and
 * validating the DMS_Storage_FileData table, an upsert, and statements that select, delete or
 * update rows by a list of ids. Ids are bound as positional parameters @P1 to @Pn in caller order.
 * The retention-mark statement adds the timestamp as @P(n+1).
 */
using System;
using System.Text;
using System.Data.Common;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.DMS.Storage.Ado;

public class MssqlDocumentStorage : AdoDocumentStorage
{
    public override DocumentStorageType StorageType => DocumentStorageType.Mssql;

    public MssqlDocumentStorage(ConnectionString connectionString) : base(connectionString)
    {
    }

    /// <summary>
    /// Id holds the content hash as the primary key. The index on RetentionCheckRequested serves
    /// the cutoff query in GenerateGetDataForRetentionCheckSql.
    /// </summary>
    protected override string GenerateCreateSchemaSql() => @"
CREATE TABLE [DMS_Storage_FileData] (
    Id VARCHAR(88) PRIMARY KEY,
    Content VARBINARY(MAX) NOT NULL,
    Thumbnail VARBINARY(MAX) NULL,
    RetentionCheckRequested DATETIME2(0) NULL
);

CREATE NONCLUSTERED INDEX IX_DMS_Storage_FileData_RetentionCheckRequested 
    ON [DMS_Storage_FileData] (RetentionCheckRequested);";

    protected override string GenerateDropSchemaSql() => @"DROP TABLE IF EXISTS [DMS_Storage_FileData];";

    /// <summary>
    /// Counts column rows for the table name, which gives the table's column count, four after
    /// GenerateCreateSchemaSql. The result is zero when the table is absent.
    /// </summary>
    protected override string GenerateTableExistsSql() => @"
    SELECT Count(*)
    FROM INFORMATION_SCHEMA.COLUMNS
    WHERE TABLE_NAME = 'DMS_Storage_FileData'";

    protected override string GenerateValidateExistingDatabaseSql() => @"
DECLARE @ErrorMessage NVARCHAR(MAX) = ''

-- Check content hash column (VARCHAR(88))
IF NOT EXISTS (
    SELECT 1
    FROM INFORMATION_SCHEMA.COLUMNS
    WHERE TABLE_NAME = 'DMS_Storage_FileData'
    AND COLUMN_NAME = 'Id'
    AND DATA_TYPE = 'varchar'
    AND CHARACTER_MAXIMUM_LENGTH = 88
    AND IS_NULLABLE = 'NO'
)
BEGIN
    SET @ErrorMessage = @ErrorMessage + 'Column Id must be VARCHAR(88) NOT NULL. ';
END

-- Check content column (VARBINARY(MAX))
IF NOT EXISTS (
    SELECT 1
    FROM INFORMATION_SCHEMA.COLUMNS
    WHERE TABLE_NAME = 'DMS_Storage_FileData'
    AND COLUMN_NAME = 'Content'
    AND DATA_TYPE = 'varbinary'
    AND CHARACTER_MAXIMUM_LENGTH = -1
    AND IS_NULLABLE = 'NO'
)
BEGIN
    SET @ErrorMessage = @ErrorMessage + 'Column Content must be VARBINARY(MAX) NOT NULL. ';
END

-- Check thumbnail column (VARBINARY(MAX) NULL)
IF NOT EXISTS (
    SELECT 1
    FROM INFORMATION_SCHEMA.COLUMNS
    WHERE TABLE_NAME = 'DMS_Storage_FileData'
    AND COLUMN_NAME = 'Thumbnail'
    AND DATA_TYPE = 'varbinary'
    AND CHARACTER_MAXIMUM_LENGTH = -1
    AND IS_NULLABLE = 'YES'
)
BEGIN
    SET @ErrorMessage = @ErrorMessage + 'Column Thumbnail must be VARBINARY(MAX) NULL. ';
END

-- Check primary key
IF NOT EXISTS (
    SELECT 1
    FROM sys.indexes i
    INNER JOIN sys.index_columns ic ON i.object_id = ic.object_id AND i.index_id = ic.index_id
    INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id
    INNER JOIN sys.tables t ON i.object_id = t.object_id
    WHERE i.is_primary_key = 1
    AND t.name = 'DMS_Storage_FileData'
    AND c.name = 'Id'
)
BEGIN
    SET @ErrorMessage = @ErrorMessage + 'Missing primary key on Id column in DMS_Storage_FileData table. ';
END

IF @ErrorMessage <> ''
BEGIN
    RAISERROR (@ErrorMessage, 16, 1)
END
ELSE
BEGIN
    PRINT 'Validation successful: DMS schema structure is correct
    - Table DMS_Storage_FileData exists
    - Column Id: VARCHAR(88) NOT NULL PRIMARY KEY ✓
    - Column Content: VARBINARY(MAX) NOT NULL ✓  
    - Column Thumbnail: VARBINARY(MAX) NULL ✓'
END";

    protected override string GenerateInsertSql() => @"UPDATE [DMS_Storage_FileData]
SET [Content] = @P2, [Thumbnail] = @P3
WHERE [Id] = @P1;

IF @@ROWCOUNT = 0
BEGIN
    INSERT INTO [DMS_Storage_FileData] ([Id], [Content], [Thumbnail])
    VALUES (@P1, @P2, @P3);
END";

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
        if (parameterCount == 0 || parameterCount > 2000)
        {
            throw new InvalidOperationException("Invalid parameter count! Parameter count must be in range of 1-2000!");
        }
        StringBuilder sb = new StringBuilder(100);
        sb.Append($"SELECT TOP {parameterCount} [{COLUMN_ID_NAME}], [{columnName}] FROM [{TABLE_NAME}] WHERE [{COLUMN_ID_NAME}] ");
        // A single id uses equality instead of a one-element IN list.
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
    /// Sets the mark back to NULL for the listed ids, which removes them from later cutoff queries.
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
