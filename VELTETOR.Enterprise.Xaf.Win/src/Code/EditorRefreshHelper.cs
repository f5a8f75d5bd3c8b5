/*
 * Keeps one editor control repainted when the object space reports that a calculated property
 * needs updating. Calls are expected in order. Setup supplies the object space. OnControlCreated
 * then stores the control and subscribes only if the bound member is a calculated property,
 * remembering that member's name. ExecuteDispose unsubscribes and drops the control. The event
 * handler invalidates the control only for events about that same member name.
 */
using System;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public class EditorRefreshHelper
    {
        private IElrivioObjectSpace _objectSpace;
        private BaseWinApplication _application;
        /// <summary>
        /// Stops a second subscription when OnControlCreated runs again for a recreated control,
        /// and tells ExecuteDispose whether there is anything to unsubscribe.
        /// </summary>
        private bool _refreshRegistered;

        private BaseEdit _control;
        private string _memberName;

        public void ExecuteDispose()
        {
            if (_refreshRegistered && _objectSpace != null)
            {
                _objectSpace.CalculatedPropertyUpdateRequested -= ObjectSpace_CalculatedPropertyUpdateRequested;
                _refreshRegistered = false;
            }

            _control = null;
        }

        private void ObjectSpace_CalculatedPropertyUpdateRequested(object sender, CalculatedPropertyUpdateRequestedArgs e)
        {
            // Ignores events that arrive after ExecuteDispose has cleared the control or after the
            // object space is disposed.
            if (_control != null && _objectSpace != null && !_objectSpace.IsDisposed)
            {
                var calcInfo = e.MemberInfo;

                if (calcInfo?.Name == _memberName)
                {
                    var r = calcInfo.GetValue(e.Object);
                    _control.Invalidate();
                }
            }
        }
        public void OnControlCreated(BaseEdit control, IModelMemberViewItem model)
        {
            _control = control;

            // If Setup has not run yet, nothing is subscribed, although the control is still
            // stored.
            if (_objectSpace != null)
            {
                CalculatedPropertyInfo calcInfo = model?.ModelMember?.MemberInfo?.ToElrivioMemberInfo(true).CalculatedPropertyInfo;
                if (calcInfo != null && !_refreshRegistered)
                {
                    _objectSpace.CalculatedPropertyUpdateRequested += ObjectSpace_CalculatedPropertyUpdateRequested;
                    _memberName = model.ModelMember.MemberInfo.Name;
                    _refreshRegistered = true;
                }
            }
        }

        public void Setup(IElrivioObjectSpace objectSpace, BaseWinApplication application)
        {
            _objectSpace = objectSpace;
            _application = application;
        }
    }
}
