/*
 * Event arguments that carry the member info fixed at construction and a settable dictionary of
 * actions keyed by string, which a handler can fill in.
 */
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Actions
{
    public class CustomizeDataSourceXafActionArgs:EventArgs
    {
        public ElrivioMemberInfo MemberInfo { get; }
        public Dictionary<string, XafAction> DataSource { get; set; }

        public CustomizeDataSourceXafActionArgs(ElrivioMemberInfo memberInfo)
        {
            MemberInfo = memberInfo;
        }
    }
}
