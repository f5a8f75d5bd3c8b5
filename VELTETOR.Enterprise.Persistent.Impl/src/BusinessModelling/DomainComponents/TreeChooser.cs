/*
 * An abstract non-persistent base for choosing a record from a hierarchy shown as a tree.
 * Subclasses supply the record type, the name of the property holding the record, and accessors to
 * get and set it. When that property changes, OnChanged copies the record into Tree, so the tree
 * data source follows the chooser. LookupCriteria is never null, because a null value becomes a
 * parsed True criterion. SelectedRecordCount can only be changed through
 * UpdateSelectedRecordCount. The appearance rule shows it when Tree's TreeMode is not 2.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using System;
using System.ComponentModel;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp.Editors;
using Microsoft.Win32.SafeHandles;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    [DomainComponent]
    [TypeId("1203256a-6e4d-4a16-9217-6f41de7e5238")]
	[RemoveXafView(RemoveViewType.Delete)]
    [AppearanceRule(nameof(TreeChooser) + "_SelectedRecordCount_Visibility", Criteria = $"{nameof(Tree)}.{nameof(TreeMode)} <> 2", Visibility = ViewItemVisibility.Show, TargetItems = nameof(SelectedRecordCount))]
    public abstract class TreeChooser : BaseNonPersistentClass, ITreeChooser
    {
        private int _selectedRecordCount;

        public abstract Type GetRecordType();
        public abstract string GetRecordPropertyName();
        protected abstract IHierarchySupported GetRecord();
        protected abstract void SetRecord(IHierarchySupported value);

        public int SelectedRecordCount
        {
            get => _selectedRecordCount;
            private set => SetPropertyValue(nameof(SelectedRecordCount), ref _selectedRecordCount, value);
        }

        /// <summary>
        /// A subclass must assign Tree before its record property changes, because OnChanged reads
        /// it without a null check.
        /// </summary>
        public ITreeDataSource Tree { get; protected set; }


        private CriteriaOperator _lookupCriteria;

        [Browsable(false)]
        public CriteriaOperator LookupCriteria
        {
            get
            {
                // This fallback covers the case where the field is still null when first read.
                if (_lookupCriteria == null)
                {
                    _lookupCriteria = CriteriaOperator.Parse("True");
                }
                return _lookupCriteria;
            }
            set
            {
                // Assigning null resets the field to a criterion that matches everything, so
                // consumers never receive null.
                if (value == null)
                {
                    _lookupCriteria = CriteriaOperator.Parse("True");
                    return;
                }
                _lookupCriteria = value;
            }
        }

        [Browsable(false)]
        public CriteriaOperator StaticIsValidCriteria { get; set; }

        public TreeChooser(IElrivioSession session) : base(session.Session)
        {
            _lookupCriteria = CriteriaOperator.Parse("True");
        }

        protected override void OnChanged(string propertyName, object oldValue, object newValue)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // The change is matched by property name. The base handler runs first, so
            // notifications have already been raised before the tree is updated.
            if (propertyName == GetRecordPropertyName())
            {
                Tree.Record = GetRecord();
            }
        }

        public void UpdateSelectedRecordCount(int count)
        {
            SelectedRecordCount = count;
        }
        /// <summary>
        /// The explicit interface members route through the abstract accessors, so ITreeChooser
        /// callers read and write the subclass's own storage.
        /// </summary>
        IHierarchySupported ITreeChooser.Record
        {
            get => GetRecord();
            set => SetRecord(value);
        }
    }

}
