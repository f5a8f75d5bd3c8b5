/*
 * Event argument types for designing a model member: the base carries its member info, and the
 * derived one adds the model property editor node.
 */
using System;
using System.Reflection;

using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraReports.UI;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign {
    public class ModelMemberDesignArgs : EventArgs {
        public ElrivioMemberInfo MemberInfo { get; }

        public ModelMemberDesignArgs(ElrivioMemberInfo memberInfo) {
            MemberInfo = memberInfo;
        }
    }

    public class ModelPropertyDesignArgs : ModelMemberDesignArgs {
        public IModelPropertyEditor ModelPropertyEditor { get; }

        /// <summary>
        /// Both values are stored as given without null checks.
        /// </summary>
        public ModelPropertyDesignArgs(ElrivioMemberInfo memberInfo, IModelPropertyEditor modelPropertyEditor) : base(memberInfo) {
            ModelPropertyEditor = modelPropertyEditor;
        }
    }
}
