#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling
{
   using System;

   /// <summary>
   /// Pairs two reference properties that point at each other one to one. Both sides carry the
   /// attribute with the same association name, so each side finds its counterpart.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
   public sealed class OneToOneAssociationAttribute : Attribute
   {
      public string AssociationName { get; }

      public OneToOneAssociationAttribute(string associationName)
      {
         AssociationName = associationName;
      }
   }
}
