#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using System;

   /// <summary>
   /// This attribute needs to be set on each <see cref="ElrivioBaseObject"/> which
   /// should be deleteable via direct SQL.
   /// This is because of performance reasons as we have types with millions of entries and
   /// a normal ObjectSpace.Delete takes minutes for 1 Million objects.
   /// To use this, the type needs to have this attribute set!
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
   public sealed class DeleteByDirectSqlEnabledAttribute : Attribute
   {
      /// <summary>
      /// If this is set to true this class can be deleted via direct SQL deletion.
      /// If this is set to false it can not.
      /// </summary>
      public bool IsEnabled { get; set; }

      /// <summary>
      /// Passing false keeps the attribute but marks the type as not deletable by direct SQL.
      /// </summary>
      public DeleteByDirectSqlEnabledAttribute(bool isEnabled = true)
      {
         IsEnabled = isEnabled;
      }
   }
}
