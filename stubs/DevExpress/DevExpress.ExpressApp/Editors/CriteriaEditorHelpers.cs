// Stands in for DevExpress.ExpressApp.Editors' CriteriaPropertyEditorHelper and CriteriaEditorHelper, written from this
// project's callers: a criteria property editor depends on the member that names the criteria's object type
// (CriteriaOptionsAttribute) and shows the criteria with the captions of that type's members.
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Utils;

namespace DevExpress.ExpressApp.Editors
{
    public class CriteriaPropertyEditorHelper
    {
        public CriteriaPropertyEditorHelper(IMemberInfo memberInfo)
        {
            var objectTypeMember = memberInfo?.FindAttribute<CriteriaOptionsAttribute>()?.ObjectTypeMemberName;
            MasterProperties = objectTypeMember == null ? new List<string>() : new List<string> { objectTypeMember };
        }

        /// <summary>The members whose change makes the editor refresh: the one naming the criteria's object type.</summary>
        public IList<string> MasterProperties { get; }
    }

    public class CriteriaEditorHelper
    {
        private readonly IMemberInfo memberInfo;

        public CriteriaEditorHelper(XafApplication application, IObjectSpace objectSpace, IMemberInfo memberInfo, ITypeInfo objectTypeInfo)
        {
            Application = application;
            ObjectSpace = objectSpace;
            this.memberInfo = memberInfo;
            ObjectTypeInfo = objectTypeInfo;
        }

        public XafApplication Application { get; }
        public IObjectSpace ObjectSpace { get; }
        public ITypeInfo ObjectTypeInfo { get; }

        /// <summary>The object whose criteria member is shown.</summary>
        public object Owner { get; set; }

        /// <summary>The type the criteria is written against: the value of the member its CriteriaOptionsAttribute names on the owner.</summary>
        public Type CriteriaObjectType
        {
            get
            {
                var name = memberInfo?.FindAttribute<CriteriaOptionsAttribute>()?.ObjectTypeMemberName;
                return Owner == null || name == null ? null : XafTypesInfo.Instance.FindTypeInfo(Owner.GetType())?.FindMember(name)?.GetValue(Owner) as Type;
            }
        }

        /// <summary>The criteria text for display: the members by their captions, the operators by the names source's words.</summary>
        public string GetCriteriaDisplayText(string criteriaText, ILocalaizableCriteriaToStringProcessorOpNamesSource opNamesSource)
        {
            if (string.IsNullOrWhiteSpace(criteriaText))
                return string.Empty;
            var criteria = CriteriaOperator.Parse(criteriaText);
            var typeInfo = CriteriaObjectType == null ? null : XafTypesInfo.Instance.FindTypeInfo(CriteriaObjectType);
            if (typeInfo != null)
                criteria = DisplayCriteriaGenerator.Process(new Captions(typeInfo), criteria);
            return LocalaizableCriteriaToStringProcessor.GetString(criteria, opNamesSource);
        }

        private sealed class Captions : IDisplayCriteriaGeneratorNamesSource
        {
            private readonly ITypeInfo typeInfo;

            public Captions(ITypeInfo typeInfo) { this.typeInfo = typeInfo; }

            public string GetDisplayPropertyName(OperandProperty property) =>
                typeInfo.FindMember(property.PropertyName) is IMemberInfo member ? CaptionHelper.GetMemberCaption(member) : property.PropertyName;

            public string GetValueScreenText(OperandProperty property, object value) => Convert.ToString(value);
        }
    }
}
