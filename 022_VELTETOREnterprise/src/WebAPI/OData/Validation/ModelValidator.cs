using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using VELTETOR.WebAPI.Exceptions;

namespace VELTETOR.Enterprise.WebAPI.OData.Validation
{
    public class ModelValidator : IObjectModelValidator
    {
        public void Validate(ActionContext actionContext, ValidationStateDictionary validationState, string prefix, object model)
        {
            // A null model is left unvalidated, so the state stays Unvalidated and GuardModelState
            // rejects it.
            if (model == null)
            {
                return;
            }
            // Values and strings are marked valid with no checks applied.
            if (model.GetType().IsPrimitive || model is string || model is System.ValueType)
            {
                actionContext.ModelState.MarkFieldValid(prefix);
                return;
            }
            // The results of Validate are discarded and do not reach ModelState.
            if (model is IValidatableObject)
            {
                ((IValidatableObject)model).Validate(new ValidationContext(model, null, null));
            }
        }
    }
}
