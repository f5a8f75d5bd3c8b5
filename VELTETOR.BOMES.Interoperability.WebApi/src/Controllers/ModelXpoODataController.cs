/*
 * Generic OData controller that ODataApiConfiguration returns as the controller type for published
 * persistent classes. On top of the base XPO controller it adds a helper for bound actions. The
 * helper looks up one named entry in the OData action parameters, casts it to the expected type
 * and passes it, with a caller-supplied response object, to a delegate. The delegate's result
 * becomes the HTTP response, while a missing delegate or missing entry raises a WebApiException.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.WebAPI.OData.Controllers;
using System;
using DevExpress.Xpo.Helpers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using VELTETOR.WebAPI.Exceptions;
using System.Net;

namespace VELTETOR.BOMES.Interoperability.WebApi.Controllers;

/// <summary> Customize defult ODATA controller <see cref="XpoODataController{TXpoClass,TKey}"/> here. /// </summary>
/// <typeparam name="TXpoClass"></typeparam>
/// <typeparam name="TKey"></typeparam>
public class ModelXpoODataController<TXpoClass, TKey> : XpoODataController<TXpoClass, TKey>
    where TXpoClass :
    ElrivioBaseObject,
    ISessionProvider,
    IXpoPersistentObject
{
    public ModelXpoODataController(IUnitOfWorkFactory unitOfWorkFactory, XpoODataModelBuilder modelBuilder, ILogger<ModelXpoODataController<TXpoClass, TKey>> logger) : base(unitOfWorkFactory, modelBuilder, logger)
    {
    }

    /// <summary>
    /// Mechanism for handling bound actions.
    /// </summary>
    /// <param name="parameters">Obtained odata parameter list.</param>
    /// <param name="doAction">Function to run if parameter exits.</param>
    /// <param name="responseObject">Object that we want the TParameter class mapped to.</param>
    /// <param name="parameterName">Name of the parameter class in request JSON body.</param>
    /// <returns></returns>
    protected IActionResult ExecuteBoundAction<TParameter, TReturnType>(Microsoft.AspNet.OData.ODataActionParameters parameters, Func<TParameter, TReturnType, IActionResult> doAction, TReturnType responseObject, string parameterName = null)
        where TParameter : class
        where TReturnType : class
    {
        if (doAction == null)
        {
            // A missing delegate is reported as a server-side error (500), not as a client error.
            throw new WebApiException("Not implemented!", HttpStatusCode.InternalServerError, "apiException");
        }
        // Without an explicit name, the key is the parameter type's simple name; for example, a
        // TParameter class OrderInput is looked up under "OrderInput".
        if (string.IsNullOrWhiteSpace(parameterName))
        {
            parameterName = typeof(TParameter).Name;
        }
        // Null parameters and an absent key both lead to 400 Bad Request, and the delegate is
        // never invoked.
        if (parameters != null && parameters.TryGetValue(parameterName, out var p))
        {
            // The response object is passed through untouched; any mapping into it is up to
            // doAction.
            var ret = responseObject;
            // This is a direct cast, so a stored value of another type throws InvalidCastException
            // instead of a WebApiException.
            var parameter = (TParameter)p;
            return doAction(parameter, ret);
        }
        else
        {
            throw new WebApiException("Invalid request data.", HttpStatusCode.BadRequest, "apiException");
        }
    }
}
