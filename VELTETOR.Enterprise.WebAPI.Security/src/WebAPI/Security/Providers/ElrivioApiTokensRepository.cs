/*
 * Caches every persisted API token that has an owner as a WebApiToken snapshot. The snapshots are
 * reloaded from a fresh unit of work each time LoadCacheData runs. The bearer authentication
 * service reads Tokens and calls Load on this cache when a key is not found.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Providers;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.WebAPI.Caching;

using Microsoft.Extensions.Logging;

using System.Collections.Generic;
using System.Linq;

public class ElrivioApiTokensRepository(
        ILogger<ElrivioApiTokensRepository> logger,
        IElrivioDataLayerFactory dataLayerFactory
    ) : ApiCache(logger), IApiTokensRepository
{
    #region implemented members of IApiTokensRepository

    public IEnumerable<IWebApiToken> Tokens {
        get => GetValue<IEnumerable<IWebApiToken>>();
        set => SetValue(value);
    }

    #endregion

    public IElrivioDataLayerFactory DataLayerFactory { get; } = dataLayerFactory;

    #region overrides
    public override void LoadCacheData() {
        // Load tokens from data source
        using var uowFactory = DataLayerFactory.CreateUnitOfWorkFactory();
        using IElrivioUnitOfWork uow = uowFactory.CreateUnitOfWork();

        // ToList pulls every token row before filtering, so the owner check and the projection run
        // in memory. Value holds the stored hash, never a raw key. ToArray fixes the snapshot so
        // later reads do not re-run the query.
        Tokens = uow.Query<VELTETOR.Enterprise.BusinessModelling.ApiToken>()
            .ToList()
            .Where(i => i.ApiTokenOwner != null)
            .Select(i => new WebApiToken() {
                Id = i.Id,
                Name = i.Name,
                Issuer = i.Issuer,
                Value = i.HashedValue,
                OwnerId = i.ApiTokenOwner.Id,
                DateOfLastUse = i.DateOfLastUse
            })
            .ToArray();
    }
    #endregion
}
