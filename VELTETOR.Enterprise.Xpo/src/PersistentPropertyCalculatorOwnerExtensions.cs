using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Contains extensions methods for <see cref="IPersistentPropertyCalculatorOwner"/> types.
    /// </summary>
    public static class PersistentPropertyCalculatorOwnerExtensions
    {
        /// <summary>
        /// Retrieves the calculated value of a property.
        /// </summary>
        /// <typeparam name="T">The type of the calculated value.</typeparam>
        /// <param name="owner">Parent calculator owner.</param>
        /// <param name="propertyName">Name of the calculated property.</param>
        /// <param name="fieldValue">Field used as storing and caching location for the calculated property value.</param>
        /// <returns>The calculated persistent property value.</returns>
        public static T GetCalculatedPropertyValue<T>(this IPersistentPropertyCalculatorOwner owner, string propertyName, ref T fieldValue)
        {
            // The field is passed by reference so the calculator can fill and cache the value in
            // the owner's own field.
            return owner.PersistentPropertyCalculator.GetCalculatedPropertyValue(propertyName, ref fieldValue);
        }

        /// <summary>
        /// Adds a related property update action to a persistent object method.
        /// </summary>
        /// <param name="owner">Parent calculator owner.</param>
        /// <param name="propertyName">Name of the monitored property; must be monitored to track.</param>
        /// <param name="action">Action to make when a related property changes.</param>
        public static void AddCalculationRelatedUpdateAction(this IPersistentPropertyCalculatorOwner owner, string propertyName, Action action)
        {
            // The action runs when the named monitored property changes.
            owner.PersistentPropertyCalculator.AddRelatedRecalculationsAction(propertyName, action);
        }

        /// <summary>
        /// Adds a related property after calculation action to a persistent object method.
        /// </summary>
        /// <param name="owner">Parent calculator owner.</param>
        /// <param name="propertyName">Name of the monitored property; must be monitored to track.</param>
        /// <param name="action">Action to make immediately after calculation.</param>
        public static void AddCalculationAfterAction(this IPersistentPropertyCalculatorOwner owner, string propertyName, Action action)
        {
            // The action runs right after the named property has been calculated.
            owner.PersistentPropertyCalculator.AddAfterCalculatedAction(propertyName, action);
        }

        /// <summary>
        /// Registers a property update request to the calculator.
        /// </summary>
        /// <param name="owner">Parent calculator owner.</param>
        /// <param name="propertyName">Name of a persistent property.</param>
        /// <exception cref="ElrivioArgumentNullException">The argument value is not specified.</exception>
        public static void RegisterPropertyUpdateRequest(this IPersistentPropertyCalculatorOwner owner, string propertyName)
        {
            ElrivioArgumentException.ThrowIfNull(owner, nameof(owner));
            // Checked separately because a valid owner may still have no calculator.
            ElrivioArgumentException.ThrowIfNull(owner.PersistentPropertyCalculator, "owner.PersistentPropertyCalculator");
            owner.PersistentPropertyCalculator.RegisterPropertyUpdateRequest(propertyName);
        }
    }
}
