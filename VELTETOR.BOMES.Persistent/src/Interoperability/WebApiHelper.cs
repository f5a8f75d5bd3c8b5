/*
 * Exposes resources and metrics as DTOs and records metric values. Queries are built over a
 * session, optionally filtered, and projected into DTOs before being materialized. Writes pick a
 * metric storage for the database provider and push one value through a SignalStorageExecutor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent.FactoryData.Storage;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.Interoperability;

public class ResourceDTO : NamedObjectDTO
{
}

public class MetricDTO : NamedObjectDTO
{
    public DateTime? LastMetricValueTimestamp { get; set; }

    public string Tags { get; set; }
    public string Title { get; set; }
}

public class NamedObjectDTO
{
    public int Id { get; set; }

    public string Name { get; set; }
}

public static class WebApiHelper
{
    public static List<ResourceDTO> GetResources(IElrivioSession session, string tag)
    {
        IQueryable<Resource> resources = new ElrivioXPQuery<Resource>(session);

        if (!string.IsNullOrEmpty(tag))
            resources = resources.Where(x => x.Tags.Contains($"|{tag}|"));

        return resources.Select(x => new ResourceDTO { Id = x.Id, Name = x.Name }).ToList();
    }

    public static List<MetricDTO> GetResourceMetrics(IElrivioSession uow, Resource resource, string tag,
        float? value)
    {
        ElrivioArgumentException.ThrowIfNull(resource, nameof(resource));

        IQueryable<Metric> metrics = new ElrivioXPQuery<Metric>(uow).Where(x => x.Resource == resource);

        if (value.HasValue)
            metrics = metrics.Where(x => x.LastMetricValue != null).Where(x => x.LastMetricValue.Value == value.Value);

        if (!string.IsNullOrEmpty(tag))
            metrics = metrics.Where(x => x.Tags.Contains(tag));

        return metrics.Select(x => new MetricDTO
        {
            Id = x.Id,
            Name = x.Name,
            Title = x.Title,
            LastMetricValueTimestamp = x.LastMetricValue != null ? x.LastMetricValue.Timestamp.ToUniversalTime() : null,
            Tags = x.Tags
        }).ToList();
    }

    public static async Task SetMetricValueAsync(IUnitOfWorkFactory uowFactory, int metricId, int value, DateTime timestamp)
    {
        // Awaiting inside the using keeps the storage alive until the push finishes, then disposes
        // it.
        using (MetricStorage storage = CreateMetricStorage(uowFactory))
        {
            SignalStorageExecutor execStorage = new SignalStorageExecutor(metricId, storage);
            await execStorage.PushAsync(timestamp, value).ConfigureAwait(false);
        }
    }

    private static MetricStorage CreateMetricStorage(IUnitOfWorkFactory uowFactory)
    {
        if (uowFactory.DatabaseProvider == DatabaseProviderType.MSSQL)
            return new MetricStorageMssql();

        if (uowFactory.DatabaseProvider == DatabaseProviderType.PostgreSQL)
            return new MetricStoragePostgres();

        // Only MSSQL and PostgreSQL are handled; any other provider fails here before a value is
        // pushed.
        throw new NotSupportedException($"DatabaseProviderType '{uowFactory.DatabaseProvider}' is not supported!");
    }
}
