/*
 * Declares four attributes that any target may carry and whose constructors keep none of their
 * arguments. Each therefore acts only as a marker, and the value written in code is not available
 * from the attribute instance.
 */
#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes.ModelDebug
{
   using DevExpress.Xpo;
   using System;

   [AttributeUsage(AttributeTargets.All)]
   public sealed class BM_DbTypeAttribute : Attribute
   {
      /// <summary>
      /// The string is not stored. Reflection over custom attribute data can still read it from the
      /// metadata.
      /// </summary>
      public BM_DbTypeAttribute(string value)
      {
      }
   }

   [AttributeUsage(AttributeTargets.All)]
   public sealed class BM_MapInheritanceAttribute : Attribute
   {
      public BM_MapInheritanceAttribute(MapInheritanceType value)
      {
      }
   }

   [AttributeUsage(AttributeTargets.All)]
   public sealed class BM_NonCloneableAttribute : Attribute
   {
   }

   [AttributeUsage(AttributeTargets.All)]
   public sealed class BM_XafDefaultPropertyAttribute : Attribute
   {
      public BM_XafDefaultPropertyAttribute(string value)
      {
      }
   }
}
