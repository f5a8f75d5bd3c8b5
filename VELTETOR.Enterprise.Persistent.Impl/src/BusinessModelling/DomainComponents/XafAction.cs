/*
 * A non-persistent description of an application action, covering its id, caption, controller,
 * module and image, with change notification on each of these. It also offers a lazily loaded list
 * of the access rules that mention the action. AccessRules needs an IElrivioSession: the
 * parameterless constructor leaves the session null, and the first read then throws. Once loaded,
 * the rules are cached, so a later change to ActionId does not reload them.
 */
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    [DomainComponent]
    [TypeId("196f01ad-87fd-4250-a826-1766e40d7bf2")]
    public class XafAction : ElrivioNotifyPropertyChangedObject, IElrivioNonPersistentObject
    {
        private byte[] image;
        private string actionId;
        private string caption;
        private string controllerName;
        private string moduleName;
        [ElrivioImageEditor]
        public byte[] Image
        {
            get => image;
            set => SetPropertyValue(nameof(Image), ref image, value);
        }
        public string ActionId
        {
            get => actionId;
            set => SetPropertyValue(nameof(ActionId), ref actionId, value);
        }
        public string Caption
        {
            get => caption;
            set => SetPropertyValue(nameof(Caption), ref caption, value);
        }
        public string ControllerName
        {
            get => controllerName;
            set => SetPropertyValue(nameof(ControllerName), ref controllerName, value);
        }
        public string ModuleName
        {
            get => moduleName;
            set => SetPropertyValue(nameof(ModuleName), ref moduleName, value);
        }
        private readonly IElrivioSession _session;
        private BindingList<XafActionAccessRule> accessRules;
        public BindingList<XafActionAccessRule> AccessRules
        {
            get
            {
                if (accessRules == null)
                {
                    if (_session == null)
                    {
                        throw new System.InvalidOperationException($"{nameof(XafAction)}.{nameof(AccessRules)} is not available! Initialize {nameof(XafAction)} object with {nameof(IElrivioSession)}!");
                    }
                    // Matches rules whose Actions string contains the id wrapped in pipes. For
                    // example, ActionId "Save" matches "|Save|Delete|" but not "|SaveAs|".
                    var list = _session.Query<XafActionAccessRule>().Where(x => x.Actions.Contains($"|{ActionId}|")).ToList();
                    // The BindingList wraps a snapshot taken by ToList. Rules added to the session
                    // later do not appear in it.
                    accessRules = new BindingList<XafActionAccessRule>(list);
                }
                return accessRules;
            }
        }
        [Browsable(false)]
        public ActionBase OriginalAction { get; set; } // Set only if action is created via Xaf engine

        public XafAction() { }

        public XafAction(IElrivioSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Returns null when Caption has not been set.
        /// </summary>
        public override string ToString() { return Caption; }
    }
}
