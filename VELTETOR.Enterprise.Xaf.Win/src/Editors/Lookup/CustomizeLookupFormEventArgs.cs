/*
 * Carries the lookup popup form and the member info to CustomizeLookupForm handlers once
 * ElrivioLookupEdit has configured the popup.
 */
using DevExpress.ExpressApp.Win.Editors;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Lookup {
public class CustomizeLookupFormEventArgs : EventArgs {
    public LookupEditPopupForm Form { get; }

    public ElrivioMemberInfo MemberInfo { get; }

    public CustomizeLookupFormEventArgs(LookupEditPopupForm form, ElrivioMemberInfo memberInfo) {
        Form = form;
        MemberInfo = memberInfo;
    }
}
}
