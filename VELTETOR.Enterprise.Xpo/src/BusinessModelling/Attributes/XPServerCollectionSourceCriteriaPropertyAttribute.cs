/*
 * Property attribute naming another property. The name is stored unchanged in PropertyName, and
 * Key is a constant string label for the attribute.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using System;

   /// <summary>
   /// Filter Collection according to project/projectid/key
   /// </summary>
   [AttributeUsage(AttributeTargets.Property)]
   public sealed class XPServerCollectionSourceCriteriaPropertyAttribute : Attribute
   {
      #region Public Fields

      /// <summary>
      /// The constant's text equals the class name.
      /// </summary>
      public const string Key = "XPServerCollectionSourceCriteriaPropertyAttribute";

      #endregion Public Fields

      #region Public Constructors

      public XPServerCollectionSourceCriteriaPropertyAttribute(string propertyName)
      {
         // There is no validation: a null or empty name is stored as given.
         PropertyName = propertyName;
      }

      #endregion Public Constructors

      #region Public Properties

      public string PropertyName { get; }

      #endregion Public Properties
   }
}
