/*
 * Supplies PostgreSQL statements to the AdoDocumentStorage base for the DMS_Storage_FileData
 * table: schema create, drop, detection and validation, an atomic upsert, and statements that
 * select, delete or update rows by a list of ids. Identifiers are double-quoted throughout so
 * their mixed case survives. Ids bind in order as p1 to pn, and the retention mark takes p(n+1).
 */
using System;
using System.Text;
using System.Data.Common;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.DMS.Storage.Ado;

public class PostgresDocumentStorage : AdoDocumentStorage
{
    public override DocumentStorageType StorageType => DocumentStorageType.Postgres;

    public PostgresDocumentStorage(ConnectionString connectionString) : base(connectionString)
    {
    }

    /// <summary>
    /// Removes the whole table, including content, thumbnails and retention marks.
    /// </summary>
    protected override string GenerateDropSchemaSql() => @"DROP TABLE ""DMS_Storage_FileData"";";

    /// <summary>
    /// Quoting keeps the mixed-case names; unquoted identifiers would be folded to lowercase.
    /// timestamp(0) stores the retention mark to whole seconds.
    /// </summary>
    protected override string GenerateCreateSchemaSql() => @"
CREATE TABLE ""DMS_Storage_FileData"" (
    ""Id"" varchar(88) PRIMARY KEY,
    ""Content"" bytea NOT NULL,
    ""Thumbnail"" bytea NULL,
    ""RetentionCheckRequested"" timestamp(0) NULL
);

CREATE INDEX ""ix_DMS_Storage_FileData_RetentionCheckRequested"" 
    ON ""DMS_Storage_FileData"" (""RetentionCheckRequested"");";

    /// <summary>
    /// Matches the exact-case name that the quoted CREATE TABLE produced. It returns 1 when the
    /// table exists in a single schema and 0 when it is absent.
    /// </summary>
    protected override string GenerateTableExistsSql() => @"
SELECT COUNT(*) 
FROM information_schema.tables 
WHERE table_name = 'DMS_Storage_FileData'";

    /// <summary>
    /// An anonymous DO block counts the columns whose name and udt_name both match and requires
    /// exactly 3. It also looks for a primary key on Id. RAISE EXCEPTION turns any collected
    /// message into an error for the client, and success only emits a notice.
    /// </summary>
    protected override string GenerateValidateExistingDatabaseSql() => @"
DO $$
DECLARE
    column_count integer;
    expected_columns text[] := ARRAY['Id', 'Content', 'Thumbnail'];
    expected_types text[] := ARRAY['varchar', 'bytea', 'bytea'];
    has_primary_key boolean;
    error_message text := '';
BEGIN
    -- Check existence of all columns with correct data types
    SELECT COUNT(*)
    INTO column_count
    FROM information_schema.columns
    WHERE table_name = 'DMS_Storage_FileData'
    AND table_schema = 'public'
    AND column_name = ANY(expected_columns)
    AND (
        (column_name = 'Id' AND udt_name = 'varchar') OR
        (column_name = 'Content' AND udt_name = 'bytea') OR
        (column_name = 'Thumbnail' AND udt_name = 'bytea')
    );

    -- Check primary key
    SELECT EXISTS (
        SELECT 1
        FROM information_schema.table_constraints tc
        JOIN information_schema.key_column_usage kcu
            ON tc.constraint_name = kcu.constraint_name
        WHERE tc.table_name = 'DMS_Storage_FileData'
        AND tc.constraint_type = 'PRIMARY KEY'
        AND kcu.column_name = 'Id'
    ) INTO has_primary_key;

    IF column_count != 3 THEN
        error_message := error_message || 'Incorrect column structure or data types in DMS_Storage_FileData table. ';
    END IF;

    IF NOT has_primary_key THEN
        error_message := error_message || 'Missing primary key on Id column in DMS_Storage_FileData table. ';
    END IF;

    IF error_message <> '' THEN
        RAISE EXCEPTION '%', error_message;
    END IF;

    RAISE NOTICE 'Validation successful: DMS schema structure is correct
    - Table DMS_Storage_FileData exists in public schema
    - All 3 columns (Id, Content, Thumbnail) present with correct data types
    - Primary key constraint on Id column is properly set';
END;
$$;";

    /// <summary>
    /// ON CONFLICT on the Id key makes the insert-or-overwrite a single statement. Parameter 1 is
    /// the id, 2 the content and 3 the thumbnail. The retention mark is left unchanged on conflict.
    /// </summary>
    protected override string GenerateInsertSql() => @$"

INSERT INTO ""{TABLE_NAME}"" (""{COLUMN_ID_NAME}"", ""{COLUMN_CONTENT_NAME}"", ""{COLUMN_THUMBNAIL_NAME}"")
VALUES ({CreateParameterName(1)}, {CreateParameterName(2)}, {CreateParameterName(3)})
ON CONFLICT (""{COLUMN_ID_NAME}"")
DO UPDATE
SET ""{COLUMN_CONTENT_NAME}"" = {CreateParameterName(2)}, ""{COLUMN_THUMBNAIL_NAME}"" = {CreateParameterName(3)};";

    protected override string GenerateSelectContentSql(int parameterCount)
    {
        return GenerateSelectSql(parameterCount, COLUMN_CONTENT_NAME);
    }

    protected override string GenerateSelectThumbnailSql(int parameterCount)
    {
        return GenerateSelectSql(parameterCount, COLUMN_THUMBNAIL_NAME);
    }

    /// <summary>
    /// Accepts 1 to 2000 ids and, unlike the other backends, adds no row cap. For example, 2 ids
    /// with the thumbnail column give "SELECT "Id", "Thumbnail" ... WHERE "Id" IN (p1, p2)", with
    /// the names taken from CreateParameterName.
    /// </summary>
    private string GenerateSelectSql(int parameterCount, string columnName)
    {
        if (parameterCount == 0 || parameterCount > 2000)
        {
            throw new InvalidOperationException("Invalid parameter count! Parameter count must be in range of 1-2000!");
        }

        StringBuilder sb = new StringBuilder(100);
        sb.Append($"SELECT \"{COLUMN_ID_NAME}\", \"{columnName}\" FROM \"{TABLE_NAME}\" WHERE \"{COLUMN_ID_NAME}\" ");
        if (parameterCount == 1)
        {
            sb.Append($"= {CreateParameterName(1)}");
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
                sb.Append(CreateParameterName(i + 1));
            }
            sb.Append(')');
        }
        return sb.ToString();
    }

    protected override string GenerateDeleteDataSql(int parameterCount)
    {
        StringBuilder sb = new StringBuilder(100);
        sb.Append(@"DELETE FROM ""DMS_Storage_FileData"" WHERE ""Id"" ");
        if (parameterCount == 1)
        {
            sb.Append("= @p1");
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
                sb.Append('p');
                sb.Append(i + 1);
            }
            sb.Append(')');
        }
        return sb.ToString();
    }

    protected override string GenerateGetDataForRetentionCheckSql() => @"SELECT ""Id"" FROM ""DMS_Storage_FileData"" WHERE ""RetentionCheckRequested"" IS NOT NULL AND ""RetentionCheckRequested"" <= @p1";

    /// <summary>
    /// Clears the mark on the listed ids, so later cutoff queries skip them until they are marked
    /// again.
    /// </summary>
    protected override string GenerateClearRetentionRequestSql(int parameterCount)
    {
        StringBuilder sb = new StringBuilder(100);
        sb.Append(@"UPDATE ""DMS_Storage_FileData"" SET ""RetentionCheckRequested"" = NULL WHERE ""Id"" ");
        if (parameterCount == 1)
        {
            sb.Append("= @p1");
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
                sb.Append('p');
                sb.Append(i + 1);
            }
            sb.Append(')');
        }
        return sb.ToString();
    }

    protected override string GenerateMarkForRetentionCheckSql(int parameterCount)
    {
        StringBuilder sb = new StringBuilder(100);
        sb.Append($"UPDATE \"{TABLE_NAME}\" SET \"{COLUMN_RETENTION_CHECK_NAME}\" = @p{parameterCount + 1} WHERE \"{COLUMN_ID_NAME}\" ");
        if (parameterCount == 1)
        {
            sb.Append("= @p1");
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
                sb.Append('p');
                sb.Append(i + 1);
            }
            sb.Append(')');
        }
        return sb.ToString();
    }
}
