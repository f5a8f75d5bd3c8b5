/*
 * An OData action endpoint under the ApplicationNotifications route prefix that marks every
 * notification of one user as read. Entity reads and writes come from the inherited
 * XpoODataController<ApplicationNotification, int>, and the constructor only passes its
 * unit-of-work factory, model builder and logger to that base.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.Xpo;

using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using System.Text.Json;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.WebAPI.OData.Controllers
{
    /// <summary>
    /// Controller exposing interaction functionality with the database for the <see cref="ApplicationNotification"/>
    /// object.
    /// </summary>
    [ODataRoutePrefix("ApplicationNotifications")]
    public class ApplicationNotificationsController(IUnitOfWorkFactory uowFactory, XpoODataModelBuilder modelBuilder, ILogger<ApplicationNotificationsController> logger)
        : XpoODataController<ApplicationNotification, int>(uowFactory, modelBuilder, logger)
    {
        /// <summary>
        /// Mark all of the notifications for a particular user as read.
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> MarkAllNotificationsAsRead(ODataActionParameters parameters)
        {
            // Model state is checked before any parameter is read or any data is touched.
            ModelState.GuardModelState();
            // The action parameter is unboxed directly to int, so the OData action must declare
            // UserId as an integer parameter.
            int UserId = (int)parameters["UserId"];
            // The update is delegated to NotificationManager with this controller's unit-of-work
            // factory, and it does not need to resume on the captured context.
            await NotificationManager.MarkNotificationsAsReadByXpoAsync(UnitOfWorkFactory, UserId)
                .ConfigureAwait(continueOnCapturedContext: false);
            // Returns 200 with an empty body, so the updated notifications are not sent back.
            return Ok();
        }
    }
}
