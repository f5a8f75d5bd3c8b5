using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Favorites;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Holds no per-user state of its own; the instance members only clean up stale links through
    /// sessions from the factory. All favourite marking and criteria building is static and runs on
    /// the caller's session.
    /// </summary>
    public class FavoriteObjectManager(IUnitOfWorkFactory unitOfWorkFactory)
    {
        /// <summary>
        /// Key under which each session stores its own FavoriteObjectCache. The cache therefore
        /// lives and dies with the session and is never shared between sessions.
        /// </summary>
        private const String FAVORITE_KEY = "_favoriteObjectCache";
        private readonly IUnitOfWorkFactory _unitOfWorkFactory = unitOfWorkFactory;

        public static Boolean IsMyFavorite<T>(T storedObject) where T : IFavoriteObject
        {
            // The cache is created lazily on first lookup and attached to the session. Later
            // checks in the same session reuse it instead of querying the link table for every
            // object.
            var cache = storedObject.ElrivioSession.GetMetadataValue<FavoriteObjectCache>(FAVORITE_KEY);
            if (cache == null)
            {
                cache = new FavoriteObjectCache();
                storedObject.ElrivioSession.SetMetadataValue(FAVORITE_KEY, cache);
            }

            return cache.IsMyFavorite(storedObject);
        }

        /// <summary>
        /// Clears the cached favourite state held by this session, for one business model type or,
        /// when type is null, for whatever Clear does with null. Does nothing if the session never
        /// built a cache.
        /// </summary>
        public static void ClearMyFavoriteCache(IElrivioSession session, BusinessModelType type = null)
        {
            var cache = session.GetMetadataValue<FavoriteObjectCache>(FAVORITE_KEY);
            // A session that never called IsMyFavorite has no cache, so there is nothing to clear.
            cache?.Clear(type);
        }

        /// <summary>
        /// Changes the user's favorite status for the specified object. 
        /// The operation can be performed with a storage in the database, so for massive operations use the upper method
        /// </summary>
        /// <typeparam name="T">The type of object that must implements the <see cref="IFavoriteObject"/> interface</typeparam>
        /// <param name="obj">A link to the object with which the action must be performed.</param>
        /// <param name="isFavorite"><b>true</b> then the object will receive the status 'Favorite' for a user; <b>false</b> if the "Favorites" status needs to be removed.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static void UpdateFavorite<T>(T obj, Boolean isFavorite) where T : IFavoriteObject
        {
            // The object's own session is used, so the new or deleted link belongs to that
            // session's transaction and is saved only when the caller commits it.
            UpdateFavorite(obj.ElrivioSession, obj.ToBusinessModelType(), obj.Guid, isFavorite);
        }

        /// <summary>
        /// Changes the user's favorite status for the specified object. 
        /// The operation can be performed with a storage in the database, so for massive operations use the upper method
        /// </summary>
        /// <param name="session">The session that must be created with the IUnitOfWorkFactory creator</param>
        /// <param name="modelType">type of business model</param>
        /// <param name="userId">The user for which the object's favorite status should be changed</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static void UpdateFavorite(IElrivioSession session, BusinessModelType modelType, Guid objectGuid, Boolean isFavorite, Int32? userId = null)
        {
            // Both arguments are checked before the user is resolved, so a missing session or type
            // fails with an argument error rather than an InvalidOperationException.
            ElrivioArgumentException.ThrowIfNull(session);
            ElrivioArgumentException.ThrowIfNull(modelType);

            // An explicit userId takes precedence over the logged-on user. This lets one process
            // mark favourites on behalf of other users.
            var currentUserId = userId ?? session.GetCurrentUserId();
            if (currentUserId == null)
            {
                throw new InvalidOperationException("No current user is logged on!");
            }

            // Searches inside the transaction, so links created or deleted earlier in this session
            // and not yet committed are taken into account. The trailing values are passed
            // alongside the expression.
            var objects = session.FindObjectsInTransaction<UserToFavoriteObjectLink>(
                x => x.ObjectType == modelType && x.UserId == currentUserId && x.ObjectGuid == objectGuid,
                modelType.GetFullName(), objectGuid, currentUserId.Value);

            // At most one link per user, type and object should remain. When marking, a missing
            // link is created and any duplicates beyond the first are deleted.
            if (isFavorite)
            {
                if (objects.Length == 0)
                {
                    // The constructor attaches the new link to the session. It is saved when the
                    // session commits, so the local variable is not needed afterwards.
                    var link = new UserToFavoriteObjectLink(session.Session)
                    {
                        UserId = currentUserId.Value,
                        ObjectType = modelType,
                        ObjectGuid = objectGuid
                    };
                }
                else if (objects.Length > 1)
                {
                    // Starts at 1 so that the first found link is kept as the surviving favourite
                    // mark.
                    for (var i = 1; i < objects.Length; i++)
                    {
                        objects[i].Delete();
                    }
                }
            }
            else
            {
                // When unmarking, every matching link is deleted, duplicates included.
                if (objects.Length != 0)
                {
                    for (var i = 0; i < objects.Length; i++)
                    {
                        objects[i].Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Changes the user's favorite status for the specified object collection with the same object type. 
        /// The operation can be performed with a storage in the database, so for massive operations use the upper method
        /// </summary>
        /// <typeparam name="T">The type of object that must implements the <see cref="IFavoriteObject"/> interface</typeparam>
        /// <param name="array">Objects with which the action will be performed</param>
        /// <param name="isFavorite"><b>true</b> then objects will receive the status 'Favorite' for a user; <b>false</b> if the "Favorites" status needs to be removed.</param>
        /// <param name="currentUserId">
        /// The user for which the object's favorite status should be changed. 
        /// If it is not specified, then <see cref="SessionExtension.GetCurrentUserId(IElrivioSession)"/> is used.
        /// If it cannot be obtained, an InvalidOperationException exception will be thrown
        /// </param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static void UpdateFavorite<T>(T[] array, bool isFavorite, int? currentUserId = null) where T : IFavoriteObject
        {
            // An empty array is rejected because the session has to be taken from the first
            // element.
            ElrivioArgumentException.ThrowIfNull(array);
            ElrivioArgumentException.ThrowIfEquals(array.Length, 0);

            // All objects are assumed to share the first element's session. Links for the rest are
            // created in that session.
            UpdateFavorite(array[0].ElrivioSession, array, isFavorite, currentUserId);
        }

        /// <summary>
        /// Changes the user's favorite status for the specified object collection with the same object type. 
        /// The operation can be performed with a storage in the database, so for massive operations use the upper method
        /// </summary>
        /// <typeparam name="T">The type of object that must implements the <see cref="IFavoriteObject"/> interface</typeparam>
        /// <param name="session">The session can be created with the IUnitOfWorkFactory creator</param>
        /// <param name="array">Objects with which the action will be performed</param>
        /// <param name="isFavorite"><b>true</b> then objects will receive the status 'Favorite' for a user; <b>false</b> if the "Favorites" status needs to be removed.</param>
        /// <param name="currentUserId">The user for which the object's favorite status should be changed</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <remarks>For setting objects as a Favorite, the limit is 2000 objects with the same type at a time</remarks>
        public static void UpdateFavorite<T>(IElrivioSession session, T[] array, bool isFavorite, int? currentUserId = null) where T : IFavoriteObject
        {
            ElrivioArgumentException.ThrowIfNull(session);
            ElrivioArgumentException.ThrowIfNull(array);
            ElrivioArgumentException.ThrowIfEquals(array.Length, 0);

            // Groups object guids by business model type so that each type needs only one query.
            // Within a group, duplicate guids from the input are kept here and only removed later
            // by the HashSet.
            var types = new Dictionary<BusinessModelType, List<Guid>>(5);
            foreach (var obj in array)
            {
                var type = obj.ToBusinessModelType();
                if (!types.TryGetValue(type, out var list))
                {
                    // Sized to the whole array so the list never grows, even when all objects
                    // share a single type.
                    list = new List<Guid>(array.Length);
                    types.Add(type, list);
                }
                list.Add(obj.Guid);
            }

            // The user is resolved once, after grouping, and then applies to every type in the
            // batch.
            currentUserId ??= session.GetCurrentUserId();
            if (currentUserId == null)
            {
                throw new InvalidOperationException("No current user is logged on!");
            }

            foreach (var pair in types)
            {
                // Checked per type, not for the whole array. For example, 1500 objects of one type
                // plus 1500 of another pass, but 2001 of one type throw. This check can fire after
                // earlier types in the loop have already been changed in the session, since
                // nothing is committed here.
                if (pair.Value.Count > 2000)
                {
                    throw new InvalidOperationException("There must be no more than 2000 records!");
                }

                // Guid.NewGuid() is passed where the single-object overload passes type, guid and
                // user. It presumably differs on every call, so this query is not shared between
                // calls.
                var objects = session.FindObjectsInTransaction<UserToFavoriteObjectLink>(x => x.ObjectType == pair.Key && x.UserId == currentUserId && pair.Value.Contains(x.ObjectGuid),
                    Guid.NewGuid());

                // Records each guid that already has a surviving link. Any later link for the same
                // guid is a duplicate and is deleted whether marking or unmarking.
                var linkedGuids = new HashSet<Guid>(objects.Length);
                foreach (var obj in objects)
                {
                    // The first link seen for a guid is kept only when marking. When unmarking, it
                    // is deleted together with every duplicate.
                    if (linkedGuids.Add(obj.ObjectGuid))
                    {
                        if (!isFavorite)
                        {
                            obj.Delete();
                        }
                    }
                    else
                    {
                        obj.Delete();
                    }
                }

                // Here the set holds the guids that already have a link. Add returns true only for
                // guids with no link yet, so repeated guids in the input create just one new link.
                if (isFavorite)
                {
                    foreach (var id in pair.Value)
                    {
                        if (linkedGuids.Add(id))
                        {
                            var link = new UserToFavoriteObjectLink(session.Session)
                            {
                                UserId = currentUserId.Value,
                                ObjectType = pair.Key,
                                ObjectGuid = id
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates an object for filtering objects by "Favorite" status for the specified object type
        /// </summary>
        /// <param name="type">The object type that must implements the <see cref="IFavoriteObject"/> interface</param>
        /// <param name="provider">Specify the CurrentUserProvider object to filter by the user that is logged on under. This increases execution speed</param>
        /// <returns>A CriteriaOperator object to filtering objects by "Favorite" status for the specified object type</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static CriteriaOperator CreateFavoriteCriteria(Type type, ICurrentUserProvider? provider = null)
        {
            // Resolves the CLR type to its XAF type info and delegates, so both overloads apply
            // the same interface check and descendant handling.
            ElrivioArgumentException.ThrowIfNull(type);

            return CreateFavoriteCriteria(XpoCache.FindTypeInfo(type), provider);
        }

        /// <summary>
        /// Creates an object for filtering objects by "Favorite" status for the specified BusinessModelType key
        /// </summary>
        /// <param name="typeInfo">The ITypeInfo object that must implements the <see cref="IFavoriteObject"/> interface</param>
        /// <param name="provider">Specify the CurrentUserProvider object to filter by the user that is logged on under. This increases execution speed</param>
        /// <returns>A CriteriaOperator object to filtering objects by "Favorite" status for the specified type</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static CriteriaOperator CreateFavoriteCriteria(ITypeInfo typeInfo, ICurrentUserProvider? provider = null)
        {
            ElrivioArgumentException.ThrowIfNull(typeInfo);

            // Only types implementing IFavoriteObject are accepted, because the criteria compares
            // the link's ObjectGuid with the object's Guid.
            if (!typeInfo.Implements<IFavoriteObject>())
            {
                throw new InvalidOperationException($"Type '{typeInfo.FullName}' does not implement the '{nameof(IFavoriteObject)}' interface!");
            }

            // By default the user id is left to the CurrentUserId() function, which is evaluated
            // where the criteria runs. With a provider, the id is written into the text as a
            // literal instead.
            var userIdString = "CurrentUserId()";

            if (provider != null)
            {
                var currentUserId = provider.GetCurrentUserId();
                if (currentUserId != null)
                {
                    // The numeric id is put directly into the criteria text, so nothing has to
                    // look up the user when the criteria is evaluated.
                    userIdString = currentUserId.ToString()!;
                }
                else
                {
                    // Supplying a provider with nobody logged in is treated as an error. The code
                    // does not fall back to CurrentUserId().
                    throw new InvalidOperationException("When ICurrentUserProvider is provided than some user must be logged in!");
                }
            }

            // With no subclasses, one type is enough, so equality on ObjectType is used instead of
            // IN.
            if (!typeInfo.HasDescendants)
            {
                var type = typeInfo.ToBusinessModelType();
                // ^.Guid refers to the outer object being filtered. The type goes in as a
                // parameter, while the user id is part of the text.
                return CriteriaOperator.Parse("[<UserToFavoriteObjectLink>][ObjectGuid = ^.Guid AND UserId = " + userIdString + " AND ObjectType = ?]",
                    type);
            }

            // Links are stored under the concrete type of each object, so a filter on a base type
            // must list the base type and every descendant. Otherwise favourites of subclass
            // objects would not match.
            var types = new List<BusinessModelType>(5) { typeInfo.ToBusinessModelType() };

            if (typeInfo.HasDescendants)
            {
                // Walks the whole hierarchy breadth-first. For example, A with child B and
                // grandchild C gives the types A, B, C.
                var queue = new Queue<ITypeInfo>();

                typeInfo.Descendants.ForEach(queue.Enqueue);
                while (queue.Count > 0)
                {
                    var ti = queue.Dequeue();
                    types.Add(ti.ToBusinessModelType());

                    if (ti.HasDescendants)
                    {
                        ti.Descendants.ForEach(queue.Enqueue);
                    }
                }
            }

            // The list is passed as one parameter for the IN clause.
            return CriteriaOperator.Parse("[<UserToFavoriteObjectLink>][ObjectGuid = ^.Guid AND UserId = " + userIdString + " AND ObjectType IN (?)]",
                    types);
        }

        /// <summary>
        /// Cleans in this order: links with bad or missing users or keys first, then links whose
        /// object no longer exists (per valid type), and finally links whose type can no longer be
        /// resolved. Every step runs direct SQL on one session and checks for cancellation.
        /// </summary>
        public async Task ClearObsoleteLinksAsync(CancellationToken cancellationToken = default)
        {
            using (var session = _unitOfWorkFactory.CreateSession())
            {
                await DeleteLinksToUsersThatDoesNotExistAsync(session, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                using (var xpView = new ElrivioXPView(session, typeof(UserToFavoriteObjectLink)))
                {
                    // Groups by ObjectType, so each distinct type stored in the link table is
                    // visited once.
                    xpView.AddProperty(nameof(UserToFavoriteObjectLink.ObjectType), nameof(UserToFavoriteObjectLink.ObjectType), true);

                    var invalidBmTypes = new List<int>(xpView.Count);

                    foreach (var record in xpView)
                    {
                        var type = ((record as ViewRecord)![nameof(UserToFavoriteObjectLink.ObjectType)] as BusinessModelType)!;
                        // A type is treated as invalid when it cannot be resolved, has no
                        // persistent table, or lacks a Guid key. Without these, the
                        // object-existence query below could not be written, so all of that type's
                        // links are deleted instead.
                        if (!type.IsValid || type.SystemTypeInfo?.XPClassInfo == null || String.IsNullOrWhiteSpace(type.SystemTypeInfo.XPClassInfo.TableName) ||
                            !type.SystemTypeInfo.Source.Implements<IGuidIdentifiedObject>())
                        {
                            invalidBmTypes.Add(type.Key);
                            continue;
                        }

                        await DeleteLinksToObjectsThatDoesNotExistAsync(session, type, cancellationToken);
                    }

                    if (invalidBmTypes.Count > 0)
                    {
                        await DeleteLinksWithInvalidTypesAsync(session, invalidBmTypes, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Type keys are sent in groups of 2000 to keep the IN list bounded. Within a group, rows
        /// are deleted 1000 at a time.
        /// </summary>
        private async Task DeleteLinksWithInvalidTypesAsync(IElrivioSession session, List<Int32> allInvalidTypes, CancellationToken cancellationToken)
        {
            foreach (var batch in allInvalidTypes.Batch(2000))
            {
                cancellationToken.ThrowIfCancellationRequested();

                var linkTableName = "UserToFavoriteObjectLink";
                var deleteBatchSize = 1000;
                var sql = "";

                // Each provider needs its own syntax for a limited delete. SQL Server uses DELETE
                // TOP, PostgreSQL selects ctid values through a CTE, and SQLite uses rowid in a
                // subquery.
                if (session.DatabaseProvider == DatabaseProviderType.MsSql)
                {
                    sql =
                   $@"
DELETE TOP ({deleteBatchSize}) FROM [{linkTableName}]   
WHERE [ObjectType] IN ({String.Join(", ", batch)});";
                }
                else if (session.DatabaseProvider == DatabaseProviderType.PostgreSql)
                {
                    sql =
                  $@"
WITH rows_to_delete AS (  
    SELECT ctid FROM ""{linkTableName}""  
    WHERE ""ObjectType"" IN ({String.Join(", ", batch)})   
    LIMIT {deleteBatchSize}  
)  
DELETE FROM ""{linkTableName}""  
WHERE ctid IN (SELECT ctid FROM rows_to_delete);";
                }
                else if (session.DatabaseProvider == DatabaseProviderType.SQLite)
                {
                    sql =
                 $@"
DELETE FROM ""{linkTableName}""  
WHERE rowid IN (  
    SELECT rowid FROM ""{linkTableName}""  
    WHERE ""ObjectType"" IN ({String.Join(", ", batch)})  
    LIMIT {deleteBatchSize}  
);";
                }
                else
                {
                    throw ElrivioNotSupportedException.Create(session.DatabaseProvider);
                }

                Int32 affectedRowsCount = 0;
                // Repeats until a run deletes fewer than the batch size. For example, 2500
                // matching rows take runs of 1000, 1000 and 500, and the 500 ends the loop.
                do
                {
                    affectedRowsCount = await session.ExecuteNonQueryAsync(sql, cancellationToken);
                }
                while (affectedRowsCount >= deleteBatchSize);
            }
        }

        private async Task DeleteLinksToObjectsThatDoesNotExistAsync(IElrivioSession session, BusinessModelType type, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Non-null because the caller has already checked SystemTypeInfo and the table name.
            var classInfo = type.SystemTypeInfo!.XPClassInfo;
            var linkTableName = nameof(UserToFavoriteObjectLink);
            var objectTableName = classInfo.TableName;
            var keyColumnName = nameof(IGuidIdentifiedObject.Guid);
            var batchSize = 1000;
            // When the object class is soft-deleted through GCRecord, a soft-deleted object counts
            // as missing, so its links are removed too.
            var extraCondition = classInfo.FindMember("GCRecord") == null ? string.Empty : " AND \"GCRecord\" IS NULL";
            var sql = "";

            if (session.DatabaseProvider == DatabaseProviderType.MsSql)
            {
                sql =
             $@"
DELETE TOP ({batchSize}) FROM [{linkTableName}]   
WHERE [ObjectType] = {type.Key}
    AND NOT EXISTS (SELECT 1 FROM [{objectTableName}] WHERE [{objectTableName}].[{keyColumnName}] = [{linkTableName}].ObjectGuid{extraCondition});";
            }
            else if (session.DatabaseProvider == DatabaseProviderType.PostgreSql)
            {
                sql =
            $@"
WITH rows_to_delete AS (  
    SELECT ctid FROM ""{linkTableName}""  
    WHERE ""ObjectType"" = {type.Key}
        AND NOT EXISTS (  
        SELECT 1 FROM ""{objectTableName}""   
        WHERE ""{objectTableName}"".""{keyColumnName}"" = ""{linkTableName}"".""ObjectGuid""{extraCondition}
    )   
    LIMIT {batchSize}  
)  
DELETE FROM ""{linkTableName}""  
WHERE ctid IN (SELECT ctid FROM rows_to_delete);";
            }
            else if (session.DatabaseProvider == DatabaseProviderType.SQLite)
            {
                sql =
              $@"
DELETE FROM ""{linkTableName}""  
WHERE rowid IN (  
    SELECT rowid FROM ""{linkTableName}""  
    WHERE ""ObjectType"" = {type.Key}  
        AND NOT EXISTS (SELECT 1 FROM ""{objectTableName}"" WHERE ""{objectTableName}"".""{keyColumnName}"" = ""{linkTableName}"".""ObjectGuid""{extraCondition})  
    LIMIT {batchSize}  
);";
            }
            else
            {
                throw ElrivioNotSupportedException.Create(session.DatabaseProvider);
            }

            Int32 affectedRowsCount = 0;
            do
            {
                affectedRowsCount = await session.ExecuteNonQueryAsync(sql, cancellationToken);
            }
            while (affectedRowsCount >= batchSize);
        }

        /// <summary>
        /// Also removes malformed links: null user, null or empty ObjectGuid, and null or zero
        /// ObjectType. A user that is missing or soft-deleted (GCRecord set) makes its links
        /// obsolete as well.
        /// </summary>
        private async Task DeleteLinksToUsersThatDoesNotExistAsync(IElrivioSession session, CancellationToken cancellationToken)
        {
            // The user table and its key column come from the factory's configured user type, not
            // from a fixed class.
            var classInfo = session.GetClassInfo(session.UnitOfWorkFactory.UserType);
            var linkTableName = nameof(UserToFavoriteObjectLink);
            var userTableName = classInfo.TableName;
            var keyColumnName = classInfo.KeyProperty.Name;
            var batchSize = 1000;
            var sql = "";

            if (session.DatabaseProvider == DatabaseProviderType.MsSql)
            {
                sql =
             $@"
DELETE TOP ({batchSize}) FROM [{linkTableName}]   
WHERE UserId IS NULL   
   OR ObjectGuid IS NULL
   OR ObjectGuid = '00000000-0000-0000-0000-000000000000'
   OR ObjectType IS NULL  
   OR ObjectType = 0  
   OR NOT EXISTS (SELECT 1 FROM [{userTableName}] WHERE [{userTableName}].[{keyColumnName}] = [{linkTableName}].UserId AND GCRecord IS NULL);";
            }
            else if (session.DatabaseProvider == DatabaseProviderType.PostgreSql)
            {
                sql =
            $@"
WITH rows_to_delete AS (  
    SELECT ctid FROM ""{linkTableName}""  
    WHERE ""UserId"" IS NULL  
       OR ""ObjectGuid"" IS NULL  
       OR ""ObjectGuid"" = '00000000-0000-0000-0000-000000000000'  
       OR ""ObjectType"" IS NULL  
       OR ""ObjectType"" = 0  
       OR NOT EXISTS (SELECT 1 FROM ""{userTableName}"" WHERE ""{userTableName}"".""{keyColumnName}"" = ""{linkTableName}"".""UserId"" AND ""GCRecord"" IS NULL)  
    LIMIT {batchSize}  
)  
DELETE FROM ""{linkTableName}""  
WHERE ctid IN (SELECT ctid FROM rows_to_delete);";
            }
            else if (session.DatabaseProvider == DatabaseProviderType.SQLite)
            {
                sql =
              $@"
DELETE FROM ""{linkTableName}""  
WHERE rowid IN (  
    SELECT rowid FROM ""{linkTableName}""  
    WHERE ""UserId"" IS NULL  
       OR ""ObjectGuid"" IS NULL  
       OR ""ObjectGuid"" = '00000000-0000-0000-0000-000000000000'  
       OR ""ObjectType"" IS NULL  
       OR ""ObjectType"" = 0  
       OR NOT EXISTS (SELECT 1 FROM ""{userTableName}"" WHERE ""{userTableName}"".""{keyColumnName}"" = ""{linkTableName}"".""UserId"" AND ""GCRecord"" IS NULL)  
    LIMIT {batchSize}  
);  ";
            }
            else
            {
                throw ElrivioNotSupportedException.Create(session.DatabaseProvider);
            }

            Int32 affectedRowsCount = 0;

            do
            {
                affectedRowsCount = await session.ExecuteNonQueryAsync(sql, cancellationToken);
            }
            while (affectedRowsCount >= batchSize);
        }

        /// <summary>
        /// Every current user receives a link to every existing object of T. Existing links are
        /// skipped, so the call can be repeated.
        /// </summary>
        public static void MarkAllObjectsAsFavoriteForAllUsers<T>(IUnitOfWorkFactory factory) where T : ElrivioBaseObject, IFavoriteObject
        {
            // For MariaDB the links are built through XPO object by object, reusing the array
            // overload per user. That overload limits each type to 2000 objects.
            if (factory.DatabaseProvider == DatabaseProviderType.MariaDb)
            {
                using (var uow = factory.CreateUnitOfWork())
                {
                    var users = uow.Query<PermissionPolicyUser>().ToArray();
                    var objects = uow.Query<T>().ToArray();

                    // With no objects there is nothing to mark, but the unit of work is still
                    // committed.
                    if (objects.Length > 0)
                    {
                        foreach (var user in users)
                        {
                            UpdateFavorite(objects, true, user.Id);
                        }
                    }

                    uow.CommitChanges();
                }

                return;
            }

            // For the other providers, one set-based INSERT ... SELECT creates all missing pairs.
            // Placeholder {0} is the type key and {1} is the object table.
            String? rawSql = null;

            if (factory.DatabaseProvider == DatabaseProviderType.MsSql)
            {
                #region sql string

                // The CROSS JOIN forms every user-object pair. NOT EXISTS skips pairs that already
                // have a link of this type.
                rawSql = @"INSERT INTO UserToFavoriteObjectLink (ObjectGuid, ObjectType, UserId)  
SELECT   
    t.Guid AS ObjectGuid,   
    {0} AS ObjectType,   
    u.Id AS UserId  
FROM   
    PermissionPolicyUser u  
CROSS JOIN   
    {1} t 
WHERE   
    NOT EXISTS (  
        SELECT 1   
        FROM UserToFavoriteObjectLink l   
        WHERE l.UserId = u.Id   
        AND l.ObjectGuid = t.Guid   
        AND l.ObjectType = {0}  
    );";
                #endregion
            }
            else if (factory.DatabaseProvider == DatabaseProviderType.PostgreSql)
            {
                // PostgreSQL needs quoted identifiers to match the case-sensitive table and column
                // names.
                rawSql = POSTGRES_SQL;
            }
            else if (factory.DatabaseProvider == DatabaseProviderType.SQLite)
            {
                #region sql string

                rawSql = @"INSERT INTO UserToFavoriteObjectLink (ObjectGuid, ObjectType, UserId)  
SELECT   
    t.Guid AS ObjectGuid,   
    {0} AS ObjectType,   
    u.Id AS UserId  
FROM   
    PermissionPolicyUser u  
CROSS JOIN   
    {1} t 
WHERE   
    NOT EXISTS (  
        SELECT 1   
        FROM UserToFavoriteObjectLink l   
        WHERE l.UserId = u.Id   
        AND l.ObjectGuid = t.Guid   
        AND l.ObjectType = {0}  
    );";
                #endregion
            }
            else
            {
                throw ElrivioNotSupportedException.Create(factory.DatabaseProvider);
            }

            using var session = factory.CreateSession();

            var typeInfo = XpoCache.FindTypeInfo<T>();
            var type = typeInfo.ToBusinessModelType();
            // The type key and table name are inserted by String.Format, not passed as parameters.
            // Both come from XPO metadata for T.
            session.ExecuteNonQuery(String.Format(rawSql, type.Key, typeInfo.XPClassInfo.TableName));
        }

        private const String MSSQL_SQL =
           @"INSERT INTO UserToFavoriteObjectLink (ObjectGuid, ObjectType, UserId)  
SELECT   
    t.Guid AS ObjectGuid,   
    {0} AS ObjectType,   
    u.Id AS UserId  
FROM   
    PermissionPolicyUser u  
CROSS JOIN   
    {1} t 
WHERE   
    NOT EXISTS (  
        SELECT 1   
        FROM UserToFavoriteObjectLink l   
        WHERE l.UserId = u.Id   
        AND l.ObjectGuid = t.Guid   
        AND l.ObjectType = {0}  
    );";

        private const String POSTGRES_SQL =
            @"INSERT INTO ""UserToFavoriteObjectLink"" (""ObjectGuid"", ""ObjectType"", ""UserId"")  
SELECT   
    t.""Guid"" AS ""ObjectGuid"",   
    {0} AS ""ObjectType"",   
    u.""Id"" AS ""UserId""  
FROM   
    ""PermissionPolicyUser"" u  
CROSS JOIN   
    ""{1}"" t   
WHERE   
    NOT EXISTS (  
        SELECT 1   
        FROM ""UserToFavoriteObjectLink"" l   
        WHERE l.""UserId"" = u.""Id""   
        AND l.""ObjectGuid"" = t.""Guid""   
        AND l.""ObjectType"" = {0}  
    );";

        private const String SQLITE_SQL =
            @"INSERT INTO UserToFavoriteObjectLink (ObjectGuid, ObjectType, UserId)  
SELECT   
    t.Guid AS ObjectGuid,   
    {0} AS ObjectType,   
    u.Id AS UserId  
FROM   
    PermissionPolicyUser u  
CROSS JOIN   
    {1} t 
WHERE   
    NOT EXISTS (  
        SELECT 1   
        FROM UserToFavoriteObjectLink l   
        WHERE l.UserId = u.Id   
        AND l.ObjectGuid = t.Guid   
        AND l.ObjectType = {0}  
    );";
    }
}
