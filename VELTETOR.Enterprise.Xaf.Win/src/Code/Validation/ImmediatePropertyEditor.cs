/*
 * Bundles a property editor with the owner type and member info it belongs to; the constructor
 * stores all three exactly as passed, with no null checks, and the get-only properties never
 * change afterwards.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Validation
{
   public class ImmediatePropertyEditor
   {
      public PropertyEditor PropertyEditor { get; }

      public Type OwnerType { get; }

      public ElrivioMemberInfo MemberInfo { get; }

      public ImmediatePropertyEditor(PropertyEditor editor, Type ownerType, ElrivioMemberInfo memberInfo)
      {
         PropertyEditor = editor;
         OwnerType = ownerType;
         MemberInfo = memberInfo;
      }
   }
}
