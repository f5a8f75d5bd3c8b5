using System;
using System.Collections.Generic;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling.General;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement
{
    /// <summary>
    /// Adds subscribers beyond the usual ones.
    /// </summary>
    public interface IExtraSubscribers
    {
        /// <summary>
        /// Adds ids to the given set; because it is a HashSet, an id already present is not added
        /// twice.
        /// </summary>
        void FillExtraSubscribers(HashSet<Guid> collection, string code);
    }
}
