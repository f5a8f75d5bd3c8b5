/*
 * Replaces MVC's object validator with one that only calls IValidatableObject.Validate on the
 * top-level model. It checks no data-annotation attributes itself and does not recurse into
 * properties. Primitive, string and value-type models are marked valid under the prefix. Other
 * models that do not implement the interface get no entries at all.
 */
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
            if (model == null)
            {
                return;
            }
            if (model.GetType().IsPrimitive || model is string || model is System.ValueType)
            {
                actionContext.ModelState.MarkFieldValid(prefix);
                return;
            }
            // The results of Validate are added to ModelState as errors.
            if (model is IValidatableObject)
            {
                foreach (var result in ((IValidatableObject)model).Validate(new ValidationContext(model, null, null)))
                {
                    bool added = false;
                    foreach (var member in result.MemberNames)
                    {
                        // Example: prefix "order" and member "Total" give the key "order.Total";
                        // with an empty or null prefix the key is just "Total". A null message is
                        // stored as an empty string.
                        actionContext.ModelState.AddModelError(string.IsNullOrEmpty(prefix) ? member : prefix + "." + member, result.ErrorMessage ?? string.Empty);
                        added = true;
                    }
                    // A result that names no member is recorded under the prefix, or under the
                    // empty root key when the prefix is null.
                    if (!added)
                    {
                        actionContext.ModelState.AddModelError(prefix ?? string.Empty, result.ErrorMessage ?? string.Empty);
                    }
                }
            }
        }
    }
}
