/*
 * Returns the icon of one workflow status as an SVG file through the WorkflowStatuses OData set.
 * GetSymbol opens its own session and projects only the image name, colour and category for the
 * key. It then asks WorkflowStatus for the matching image and serializes it to bytes, which are
 * returned as image/svg+xml; an unknown key gives 404.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Xpo;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.WebAPI.OData.Controllers;

[ODataRoutePrefix("WorkflowStatuses")]
public class WorkflowStatusesController : XpoODataController<WorkflowStatus, int>
{
    public WorkflowStatusesController(
        IUnitOfWorkFactory uowFactory,
        XpoODataModelBuilder modelBuilder,
        ILogger<WorkflowStatusesController> logger )
        : base(uowFactory, modelBuilder, logger )
    {
    }


    public async Task<IActionResult> GetSymbol([FromODataUri] int key)
    {
        // The session is disposed when the method returns, after the awaited query has completed.
        using var session = UnitOfWorkFactory.CreateSession();

        // The projection reads three columns instead of loading the whole object;
        // FirstOrDefaultAsync yields null when no row has the key.
        var rec = await session.Query<WorkflowStatus>()
            .Where(x => x.Id == key)
            .Select(x => new
            {
                x.ImageColor,
                x.ImageName,
                x.WorkflowStatusCategory
            })
            .FirstOrDefaultAsync();

        if (rec == null)
        {
            return NotFound("Workflow status was not found!");
        }

        var knownImage = WorkflowStatus.GetImage(rec.ImageName, rec.ImageColor, rec.WorkflowStatusCategory);
        var svgImage = knownImage.CreateSvgImage();
        var svgContent = SvgUtils.ToBytes(svgImage);
        return new FileContentResult(svgContent, "image/svg+xml");
    }
}
