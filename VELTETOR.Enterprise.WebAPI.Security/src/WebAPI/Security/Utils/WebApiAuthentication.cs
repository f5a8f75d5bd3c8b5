/*
 * Logs a user in through the unit-of-work factory and straight back out, holding one static lock
 * shared by all callers so these login and logout pairs never overlap.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xpo;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.WebAPI.Security.Utils
{
    public class WebApiAuthentication
    {
        private static readonly object _lock = new object();
        internal static void AuthenticateUser(IUnitOfWorkFactory unitOfWorkFactory, string username, string password)
        {
            lock (_lock)
            {
                unitOfWorkFactory.LoginUser(username, password);
                unitOfWorkFactory.LogoutUser();
            }
        }
    }
}
