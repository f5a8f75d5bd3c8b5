/*
 * Holds an editable, non-persisted copy of a person's name parts, titles and initials so they can
 * be edited together and then written back. SetProperties loads it from an IPerson, edits pass
 * through OnChanged, and UpdatePerson copies every field back onto the person. Changes to first
 * name, last name or the synchronization flag re-run both initials updates, and the appearance
 * rule disables both initials editors in detail views while synchronization is on.
 */
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using System.Drawing;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent]
    [TypeId("0d824738-a7e9-4b66-9051-e65fe4cabfd0")]    
    [Appearance("AreInitialsSynchronizedRule", AppearanceItemType = "ViewItem"
        , TargetItems = "Initials,SimpleInitials"
        , Criteria = "AreInitialsSynchronized = true"
        , Context = "DetailView", Enabled = false, Priority = 2)]
    [RemoveXafView(RemoveViewType.AllViewTypes)]
    public class PersonFullNameBuilder : BaseNonPersistentClass, IPersonFullNameBuilder, IDisabledRefreshAction {
        private bool areInitialsSynchronized;
        /// <summary>
        /// SetPropertyValue raises OnChanged only when the new value differs from the stored one,
        /// so reassigning the same flag triggers no initials refresh.
        /// </summary>
        public bool AreInitialsSynchronized { get => areInitialsSynchronized; set => SetPropertyValue(nameof(AreInitialsSynchronized), ref areInitialsSynchronized, value); }

        private string initials;
        [Size(8)]
        [NullValue("")]
        public string Initials { get => initials; set => SetPropertyValue(nameof(Initials), ref initials, value); }

        private string simpleInitials;
        [Size(4)]
        [NullValue("")]
        public string SimpleInitials { get => simpleInitials; set => SetPropertyValue(nameof(SimpleInitials), ref simpleInitials, value); }

        private string firstName;
        [Size(255)]
        [NullValue("")]
        public string FirstName { get => firstName; set => SetPropertyValue(nameof(FirstName), ref firstName, value); }

        private string lastName;
        [Size(255)]
        [NullValue("")]
        public string LastName { get => lastName; set => SetPropertyValue(nameof(LastName), ref lastName, value); }

        private string middleName;
        [Size(255)]
        [NullValue("")]
        public string MiddleName { get => middleName; set => SetPropertyValue(nameof(MiddleName), ref middleName, value); }

        private string titleBeforeName;
        [Size(50)]
        [NullValue("")]
        public string TitleBeforeName { get => titleBeforeName; set => SetPropertyValue(nameof(TitleBeforeName), ref titleBeforeName, value); }

        private string titleAfterName;
        [Size(50)]
        [NullValue("")]
        public string TitleAfterName { get => titleAfterName; set => SetPropertyValue(nameof(TitleAfterName), ref titleAfterName, value); }

        /// <summary>
        /// Synchronization starts on, so the initials editors stay disabled by the appearance rule
        /// until a caller turns it off.
        /// </summary>
        public PersonFullNameBuilder(Session session) : base(session) {
            AreInitialsSynchronized = true;
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue) {
            base.OnChanged(propertyName, oldValue, newValue);
            // MiddleName and the titles are left out, so editing them never refreshes the
            // initials.
            if ((propertyName == nameof(FirstName))
                || (propertyName == nameof(LastName))
                || (propertyName == nameof(AreInitialsSynchronized))) {
                this.UpdateInitials();
                this.UpdateSimpleInitials();
            }
        }

        public void SetProperties(IPerson person) {
            // Name parts are applied first, so the person's initials copied on the next lines
            // replace any initials recomputed from the new first and last names.
            this.UpdatePersonPartsByName(((INamedObject)person).Name);
            Initials = person.Initials;
            SimpleInitials = person.SimpleInitials;
            // Copied last; if this changes the flag, OnChanged runs the initials updates once more
            // after the person's initials were loaded.
            AreInitialsSynchronized = person.AreInitialsSynchronized;
        }

        /// <summary>
        /// Every field, including the flag, is written back, so the person ends up matching the
        /// builder's current state.
        /// </summary>
        public void UpdatePerson(ref IPerson person) {
            person.FirstName = FirstName;
            person.LastName = LastName;
            person.MiddleName = MiddleName;
            person.Initials = Initials;
            person.SimpleInitials = SimpleInitials;
            person.TitleAfterName = TitleAfterName;
            person.TitleBeforeName = TitleBeforeName;
            person.AreInitialsSynchronized = AreInitialsSynchronized;

        }
    }
}
