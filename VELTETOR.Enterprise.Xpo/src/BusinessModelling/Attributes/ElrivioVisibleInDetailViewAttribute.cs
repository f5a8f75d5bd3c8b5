#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using DevExpress.Persistent.Base;
   using System;

   /// <summary>
   /// Set a type or member to be visible or invisible in a detailview in a platform independent control.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
   public sealed class ElrivioVisibleInDetailViewAttribute : VisibleInDetailViewAttribute
   {
      /// <summary>
      /// Platform-independent variant. The value is handled entirely by the base DevExpress
      /// attribute.
      /// </summary>
      public ElrivioVisibleInDetailViewAttribute(bool visible) : base(visible) { }
   }
}
