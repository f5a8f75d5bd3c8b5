/*
 * Answers whether an object is a favorite of the session's current user. It caches, per CLR type,
 * the set of favorite object Guids read from user-to-favorite-object link records. Each type is
 * loaded on its first lookup, the whole cache is dropped when the current user id changes, and
 * Clear drops one type or everything.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Favorites;

public class FavoriteObjectCache
{
    private readonly Dictionary<Type, HashSet<Guid>> _cache = new Dictionary<Type, HashSet<Guid>>();
    private int? _currentUserId;

    public bool IsMyFavorite<T>(T favoriteObject) where T : IFavoriteObject
    {
        var currentUserId = favoriteObject.ElrivioSession.GetCurrentUserId();
        // A different user empties every cached type before the lookup, and so does a change to or
        // from having no user (null).
        if (currentUserId != _currentUserId)
        {
            _cache.Clear();
            _currentUserId = currentUserId;
        }
        if (!_cache.TryGetValue(favoriteObject.ClassInfo.ClassType, out var list))
        {
            list = new HashSet<Guid>();
            // With no current user an empty set is still cached, so lookups for that type answer
            // false until the user changes or Clear runs.
            if (currentUserId.HasValue)
            {
                LoadCache(list, favoriteObject, currentUserId.Value);
            }

            _cache[favoriteObject.ClassInfo.ClassType] = list;
        }
        return list.Contains(favoriteObject.Guid);
    }

    public void Clear(VELTETOR.Enterprise.Xpo.BusinessModelType type = null)
    {
        if (type == null)
        {
            _cache.Clear();
            return;
        }
        _cache.Remove(type.SystemType);
    }

    void LoadCache<T>(HashSet<Guid> list, T obj, int currentUserId) where T : IFavoriteObject
    {
        var type = obj.ToBusinessModelType();
        // The query is enumerated once here, and only the Guids of links for this user and this
        // business model type are kept.
        var query = obj.ElrivioSession.Query<UserToFavoriteObjectLink>()
            .Where(x => (x.UserId == currentUserId) && (x.ObjectType == type))
            .Select(x => x.ObjectGuid);
        foreach (var objectGuid in query)
        {
            list.Add(objectGuid);
        }
    }
}

public class FavoriteCacheItem
{
    public DateTime DateLoaded { get; }
    public HashSet<Guid> Objects { get; } = new HashSet<Guid>();

    /// <summary>
    /// The creation time comes from DateTimeProvider.Now, and the Guid set starts empty.
    /// </summary>
    public FavoriteCacheItem()
    {
        DateLoaded = DateTimeProvider.Now;
    }
}
