/*
 * Collects a TypeCalculationValues set of object keys for each persistent type and each of its
 * calculated property names. AddKey creates both dictionary levels lazily and registers the
 * object's key with no value, which marks that key as still to calculate. GetTypeValues looks a
 * set up again without creating anything.
 */
#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations
{
   using VELTETOR.Enterprise.Xpo;
   using System;
   using System.Collections.Generic;

   /// <summary>
   /// Maps types and their calculated properties to the collected calculation values.
   /// </summary>
   public class TypePropertyKeyMap
   {
      #region Public Properties

      /// <summary>
      /// Returns true if the map is empty.
      /// </summary>
      public bool IsEmpty => Types.Count == 0;

      /// <summary>
      /// The outer key is the runtime type taken from the object's TypeInfo, and the inner key is
      /// the calculated property's name.
      /// </summary>
      public Dictionary<Type, Dictionary<string, TypeCalculationValues>> Types { get; }

      #endregion Public Properties

      #region Internal Constructors

      internal TypePropertyKeyMap()
      {
         Types = new Dictionary<Type, Dictionary<string, TypeCalculationValues>>();
      }

      #endregion Internal Constructors

      #region Public Methods

      public TypeCalculationValues AddKey(IXpoPersistentObject persistentObject,
                                          CalculatedProperty calculatedProperty,
                                          object? keyValue = null)
      {
         if (!Types.TryGetValue(persistentObject.TypeInfo.Type, out var properties))
         {
            properties = new Dictionary<string, TypeCalculationValues>();
            Types[persistentObject.TypeInfo.Type] = properties;
         }
         if (!properties.TryGetValue(calculatedProperty.PropertyName, out var values))
         {
            // Only summary calculations can be collected. Any other calculation info throws, but
            // the type entry added above remains, so IsEmpty is false even then.
            if (calculatedProperty.CalculatedPropertyInfo is CalculatedSummaryInfo summaryInfo)
            {
               values = new TypeCalculationValues(summaryInfo);
               properties[calculatedProperty.PropertyName] = values;
            }
            else
            {
               throw new InvalidOperationException($"CalculatedPropertyInfo is not type 'CalculatedSummaryInfo'. Owner: {calculatedProperty.MemberInfo.Owner.FullName}, Member: {calculatedProperty.MemberInfo.Name}");
            }
         }

         // Without a caller-supplied key, the value of the type's key member on this object is
         // used.
         keyValue ??= persistentObject.TypeInfo.Source.KeyMember.GetValue(persistentObject);
         // A null value adds only the key: a new key joins KeysToCalculate, while a key seen
         // before changes nothing.
         values.AddValue(keyValue, null);

         // Later AddKey calls for the same type and property return this same instance.
         return values;
      }

      /// <summary>
      /// Returns null when either the type or the property name was never added.
      /// </summary>
      public TypeCalculationValues? GetTypeValues(Type type, string calculatedPropertyName)
      {
         if (Types.TryGetValue(type, out var values) &&
             values.TryGetValue(calculatedPropertyName, out var calculationValues))
         {
            return calculationValues;
         }

         return null;
      }

      #endregion Public Methods
   }
}
