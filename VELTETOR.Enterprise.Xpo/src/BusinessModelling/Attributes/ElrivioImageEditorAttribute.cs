#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using DevExpress.Persistent.Base;
   using System;

   /// <summary>
   /// Allows to edit BLOB FileData_XPO properties as a byte[].
   /// 
   /// By default FileData_XPO properties are used to store blob data in a data store.
   /// This custom attribute allows to use byte[] properties as well.
   /// 
   /// https://docs.devexpress.com/eXpressAppFramework/DevExpress.Persistent.Base.ImageEditorAttribute
   /// </summary>
   [AttributeUsage(AttributeTargets.Property)]
   public sealed class ElrivioImageEditorAttribute : ImageEditorAttribute
   {
      /// <summary>
      /// Alignment in both detail and list views defaults to MiddleCenter; Mode starts at its enum
      /// default.
      /// </summary>
      public ElrivioImageEditorAttribute() : base()
      {
      }

      /// <summary>
      /// These properties are declared here in addition to whatever the base ImageEditorAttribute
      /// offers.
      /// </summary>
      public ImageMode Mode { get; set; }
      public ImageAlignment DetailViewAlignment { get; set; } = ImageAlignment.MiddleCenter;
      public ImageAlignment ListViewAlignment { get; set; } = ImageAlignment.MiddleCenter;
   }
}
