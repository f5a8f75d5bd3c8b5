/*
 * Tabbed layout group; outside the class, instances come only from the internal Create, which
 * FindOrCreateTabbedGroup uses.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Layout
{
    public class LayoutTabGroupInfo
        : BaseLayoutGroupInfo
    {
        public override LayoutContentType Type => LayoutContentType.TabbedGroup;
        private LayoutTabGroupInfo(string id)
            :base(id)
        {
        }

        internal static LayoutTabGroupInfo Create(string id) => new LayoutTabGroupInfo(id);
    }
}
