/*
 * Exposes plain HTTP endpoints under odata/Metrics alongside the OData routes. It offers an
 * anonymous echo of the caller's IP address, anonymous reads of resources and their metrics, and
 * an authorized write of a metric value. Each read opens its own session from the injected
 * unit-of-work factory and disposes it when the method returns. The actual querying and writing is
 * delegated to WebApiHelper.
 */
using System;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Interoperability;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.WebAPI.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;

namespace VELTETOR.BOMES.Interoperability.WebApi.Controllers;

[Route("odata/[Controller]")]

public class MetricsController : ControllerBase
{
    protected IUnitOfWorkFactory UnitOfWorkFactory { get; }

    public MetricsController(IUnitOfWorkFactory unitOfWorkFactory)
    {
        UnitOfWorkFactory = unitOfWorkFactory;
    }

    [HttpGet("GetIP")]
    [AllowAnonymous]
    public IActionResult GetIP()
    {
        var ip = HttpContext.Connection.RemoteIpAddress.ToString();

        // The anonymous object is serialized as a JSON body with a single ip property.
        var ipResponse = new { ip };

        return Ok(ipResponse);
    }

    [HttpGet("GetResources")]
    [AllowAnonymous]
    public List<ResourceDTO> GetResources(string tag)
    {
        // The using declaration disposes the session when the method returns, after the helper has
        // built the returned list.
        using var session = UnitOfWorkFactory.CreateSession();
        return WebApiHelper.GetResources(session, tag);
    }

    [HttpGet("GetResourceMetrics")]
    [AllowAnonymous]
    public List<MetricDTO> GetResourceMetrics(int resourceId, string tag, float? value)
    {
        using var session = UnitOfWorkFactory.CreateSession();
        var resource = session.GetObjectByKey<Resource>(resourceId);

        return WebApiHelper.GetResourceMetrics(session, resource, tag, value);
    }

    [HttpPost("SetMetricValue")]
    [Authorize]
    public async Task<IActionResult> SetMetricValue(
        int metricId,
        int value,
        DateTime? timestamp)
    {
        // A missing timestamp falls back to the server's local clock, not UTC.
        var now = timestamp ?? DateTime.Now;
        // The helper gets the factory rather than a session, so it creates and manages its own
        // unit of work for the write.
        await WebApiHelper.SetMetricValueAsync(UnitOfWorkFactory, metricId, value, now).ConfigureAwait(false);

        return Ok();
    }
}
