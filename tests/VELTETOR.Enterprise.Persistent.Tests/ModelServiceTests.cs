using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Persistent.Tests;

/// <summary>Tags and favourites of the Enterprise model, as the application's views use them.</summary>
public class ModelServiceTests
{
    private static IUnitOfWorkFactory Factory => TestSetup.Factory;

    /// <summary>Job: tags added to an owner become Tag rows on commit, once each, however many owners carry them.</summary>
    [Fact]
    public void CommittedTagsBecomeTagRowsOnce()
    {
        string tag = TestSetup.Unique("tag").ToLowerInvariant();
        using (var uow = Factory.CreateUnitOfWork())
        {
            foreach (var code in new[] { "a", "b" })
            {
                var type = new DocumentType(uow.Session) { Code = TestSetup.Unique(code), Name = "Drawings " + code };
                type.AddTags(new[] { tag, tag + "_" + code });
            }

            uow.CommitChanges();
        }

        using var check = Factory.CreateUnitOfWork();
        var tags = check.Query<Tag>().ToArray().Where(x => x.Name.StartsWith(tag)).Select(x => x.Name).OrderBy(x => x);
        Assert.Equal(new[] { tag, tag + "_a", tag + "_b" }, tags);
    }

    /// <summary>Job: while one unit of work reloads the shared tag cache, another reads whole tag lists and adds to them.</summary>
    [Fact]
    public void TagCacheStaysWholeWhileAnotherUnitOfWorkReloadsIt()
    {
        string tag = TestSetup.Unique("tag").ToLowerInvariant();
        using (var uow = Factory.CreateUnitOfWork())
        {
            _ = new Tag(uow.Session) { Name = tag, Group = "" };
            uow.CommitChanges();
        }

        var reload = Task.Run(() =>
        {
            using var uow = Factory.CreateUnitOfWork();
            for (int i = 0; i < 200; i++)
            {
                TagCache.RequestCacheRefresh();
                TagCache.GetCache(uow);
            }
        });
        using var reader = Factory.CreateUnitOfWork();
        while (!reload.IsCompleted)
        {
            var cache = TagCache.GetCache(reader);
            Assert.True(cache.HasTag(tag, ""));
            Assert.Contains(tag, cache.GetTags());
            cache.AddNewTag(TestSetup.Unique("added"), "");
        }

        reload.Wait();
    }

    /// <summary>Job: marking an object as the current user's favourite stores a link; unmarking removes it.</summary>
    [Fact]
    public void FavouritesAreMarkedAndUnmarked()
    {
        Guid viewId;
        using (var uow = Factory.CreateUnitOfWork())
        {
            var view = new StoredView(uow.Session) { Name = TestSetup.Unique("view"), TargetType = typeof(Document).ToBusinessModelType() };
            FavoriteObjectManager.UpdateFavorite(view, true);
            uow.CommitChanges();
            viewId = view.Guid;
        }

        using (var uow = Factory.CreateUnitOfWork())
        {
            var view = uow.Query<StoredView>().Single(x => x.Guid == viewId);
            Assert.True(FavoriteObjectManager.IsMyFavorite(view));
            Assert.Single(uow.Query<UserToFavoriteObjectLink>().ToArray(), x => x.ObjectGuid == viewId);
            FavoriteObjectManager.UpdateFavorite(view, false);
            uow.CommitChanges();
        }

        using (var uow = Factory.CreateUnitOfWork())
        {
            Assert.False(FavoriteObjectManager.IsMyFavorite(uow.Query<StoredView>().Single(x => x.Guid == viewId)));
            Assert.DoesNotContain(uow.Query<UserToFavoriteObjectLink>().ToArray(), x => x.ObjectGuid == viewId);
        }
    }
}
