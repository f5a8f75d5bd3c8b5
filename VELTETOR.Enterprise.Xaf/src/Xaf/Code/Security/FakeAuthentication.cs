/*
 * Logs in as whatever user was assigned to User without checking credentials, and can reactivate
 * that user first.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xaf.Code.Security {
    public class FakeAuthentication : AuthenticationBase {
        public PermissionPolicyUser? User { get; set; }
        public bool IsActiveChanged { get; set; }
        public void UpdateIsActive() {
            // IsActiveChanged records that a reactivation happened; nothing here resets it.
            if (User != null && !User.IsActive) {
                User.IsActive = true;
                IsActiveChanged = true;
            }
        }
        public override bool IsLogoffEnabled => true;
        public override object? Authenticate(IObjectSpace objectSpace) {
            return objectSpace.GetObject(User);
        }
    }
}
