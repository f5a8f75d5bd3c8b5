/*
 * Makes views of ICustomPropertiesModule objects read-only when the CustomProperties module is
 * inactive, unless the object space reports that the current user has a system account. Delete,
 * edit and new are each switched off under a key equal to the module's inactive message.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Code;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class ICustomPropertiesModuleLogic : ElrivioWinViewLogic
    {
        public ICustomPropertiesModuleLogic()
        {
            TargetObjectType = typeof(ICustomPropertiesModule);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            var app = Application.ToElrivioXafApplication();

            // If ToElrivioXafApplication returns null, the view is left unrestricted.
            if (app is not null)
            {
                if (!app.ElrivioModules.CustomProperties.IsActive
                    && !ObjectSpace.HasCurrentUserSystemAccount())
                {
                    var message = app.ElrivioModules.CustomProperties.GetInactiveMessage();

                    View.AllowDelete[message] = false;
                    View.AllowEdit[message] = false;
                    View.AllowNew[message] = false;
                }
            }
        }
    }
}
