#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using VELTETOR.Enterprise.BusinessModelling.UI;
   using System;

   /// <summary>
   /// Attribute for the new <see cref="ElrivioBooleanEditor"/> that is a finer better version of the standard boolean Editor
   /// </summary>
   [AttributeUsage(AttributeTargets.Property)]
   public sealed class BooleanEditorOptionsAttribute : Attribute
   {
      /// <summary>
      /// Controls how the checkbox is presented. The default is the nullable checkbox style.
      /// </summary>
      public GeneralCheckBoxStyle CheckBoxStyle { get; set; }

      public BooleanEditorOptionsAttribute(GeneralCheckBoxStyle checkBoxStyle = GeneralCheckBoxStyle.NullableCheckBox)
      {
         CheckBoxStyle = checkBoxStyle;
      }
   }
}
