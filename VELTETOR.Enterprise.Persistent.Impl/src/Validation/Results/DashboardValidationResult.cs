/*
 * Validation result for a stored dashboard, using the dashboard's name, system flag and id, and
 * keeping the stored dashboard data beside it.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class DashboardValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => StoredViewObjectHelper.DASHBOARD_DATA_CAPTION;
        protected override string ObjectName => this.DashboardData.Name;

        public DashboardData DashboardData { get; }
        public StoredDashboardData Data { get; }

        public override Boolean? IsSystemObject => this.DashboardData.IsSystemObject;

        /// <summary>
        /// The base constructor runs first, so a null dashboard turns the id into "None" before
        /// ThrowIfNull rejects it. The stored data may be null.
        /// </summary>
        internal DashboardValidationResult(DashboardData dashboardData, StoredDashboardData data)
            : base(dashboardData?.Id.ToString())
        {
            ElrivioArgumentException.ThrowIfNull(dashboardData, nameof(dashboardData));
            this.DashboardData = dashboardData;
            this.Data = data;
        }
    }
}
