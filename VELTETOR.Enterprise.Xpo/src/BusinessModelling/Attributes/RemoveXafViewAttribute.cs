#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using System;

   /// <summary>
   /// Attribute allows to remove a standard XAF ListView/DetailView/LookuListView programmatically.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
   public sealed class RemoveXafViewAttribute : Attribute
   {
      /// <summary>
      /// The selected view to remove.
      /// </summary>
      public RemoveViewType ViewType { get; set; }

      /// <summary>
      /// AllowMultiple is false, so a class can ask to remove only one view type through this
      /// attribute.
      /// </summary>
      public RemoveXafViewAttribute(RemoveViewType viewType)
      {
         ViewType = viewType;
      }
   }
}
