/*
 * Supplies the API users as a list that callers can modify.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.WebAPI.Security.Abstractions;

public interface IUsersProvider
{
    List<IWebApiUser> Users { get; }
}
