/*
 * Backs a dialog for changing a grid column's caption and tooltip. It holds the column being
 * renamed, and for accounts that are not system accounts it also offers a language choice and an
 * application model position. The constructor picks the default position from the current user's
 * account type. Both of the extra fields are shown by appearance rules only when IsSystemAccount
 * is false.
 */
#nullable enable
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Localization;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.NonPersistent;
using VELTETOR.Enterprise.Xaf.Win.BusinessObjects;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("d4ba0a35-42f3-497f-89fd-3dbc24e22ef6")]
    [RemoveXafView(RemoveViewType.DetailView)]
    public class RenameDialog : BaseNonPersistentClass, VELTETOR.Enterprise.Persistent.Impl.UI.IDisabledRefreshAction {
        /// <summary>
        /// Created on first access by the Language getter, so it is never observed as null through
        /// the property.
        /// </summary>
        private ElrivioComboBoxObject<string>? _language;
        private ApplicationModelPosition _applicationModelPosition;

        [AppearanceAttribute("Language_Visibility",
            Criteria = "IsSystemAccount == False",
            Visibility = ViewItemVisibility.Show)]
        public ElrivioComboBoxObject<string>? Language {
            // The combo box is given a callback that raises the change notification for Language,
            // so a change in its selection refreshes the bound UI.
            get {
                if (_language == null)
                    _language = new ElrivioComboBoxObject<string>(() => RaisePropertyChangedEvent(nameof(Language)));
                return _language;
            }
        }

        [AppearanceAttribute("ApplicationModelPosition_Visibility",
            Criteria = "IsSystemAccount == False",
            Visibility = ViewItemVisibility.Show)]
        public ApplicationModelPosition ApplicationModelPosition {
            get => _applicationModelPosition;
            set => SetPropertyValue(nameof(ApplicationModelPosition), ref _applicationModelPosition, value);
        }

        /// <summary>
        /// Starts as an empty string so that Caption is never null before it is first set.
        /// </summary>
        private string _caption = string.Empty;

        public string Caption {
            get => _caption;
            set => SetPropertyValue(nameof(Caption), ref _caption, value);
        }

        [Size(500)]
        public string TooltipText { get; set; }

        public RenameDialog(Session session)
            : base(session) {
            // System accounts default to UserSpecified and all other accounts default to
            // Personalized. The position editor is hidden for system accounts, so for them this
            // default is final.
            ApplicationModelPosition = ElrivioSession.HasCurrentUserSystemAccount()
                ? ApplicationModelPosition.UserSpecified
                : ApplicationModelPosition.Personalized;
        }

        /// <summary>
        /// Queried from the session on every read. The appearance rules and the constructor
        /// therefore rely on the same check.
        /// </summary>
        [Browsable(false)]
        public bool IsSystemAccount { get => ElrivioSession.HasCurrentUserSystemAccount(); }

        [Browsable(false)]
        public ElrivioGridColumn Column { get; set; }

    }
}
