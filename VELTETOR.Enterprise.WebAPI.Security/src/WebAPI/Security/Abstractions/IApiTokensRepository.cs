/*
 * Supplies the API tokens that are known to the application as one enumerable set.
 */
using VELTETOR.Enterprise.Xpo;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.WebAPI.Security.Abstractions;

public interface IApiTokensRepository
{
    public IEnumerable<IWebApiToken> Tokens { get; }
}
