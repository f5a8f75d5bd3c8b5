/*
 * Restricts nested DocumentLink list views to the documents reachable from the master object
 * through the configured DMS data sources. On activation it resolves the master type and loads the
 * data sources and groupings once per instance. When none of the sources is marked primary, it
 * adds one. It passes the sources and groupings to a DMS list editor and writes an OR of the
 * per-source criteria into the collection source. The criteria are rebuilt whenever the master
 * object changes. Other list views get only the current-user visibility criterion.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.Xaf.Code.DMS;

using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class DocumentLinkViewLogic : ElrivioViewLogic
    {
        private List<DmsDataSource>? _dmsDataSources;
        private List<DmsGrouping>? _dmsGrouping;

        public DocumentLinkViewLogic()
        {
            TargetObjectType = typeof(DocumentLink);
            ViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            if (IsListView(out ListView listView))
            {
                // This branch runs unless the view is a property collection source of an
                // IDocumentLink type. It writes under the same criteria key that
                // IVisibilitySupportedViewLogic uses, so whichever assignment runs later wins.
                if (listView.CollectionSource is not PropertyCollectionSource propertyCollectionSource ||
                    listView.ObjectTypeInfo?.Implements<IDocumentLink>() != true)
                {
                    //Z nejak?ho d?vodu se mi sem doru?oval
                    //Criteria which is not Essential Criteria.
                    //takze nejarve jsem to odchytil tady + jsem p?idal dokumenty ktere jsou k sobe vazany pomoci document vazeb =>
                    listView.CollectionSource.Criteria["IRecordVisibilitySupported"] = ElrivioVisibilityHelper.ComposeCriteriaForCurrentUser(ObjectSpace, "Document");
                    return;
                }

                /* U dokumenty se to filtruje primo v table kvuli UnitOfWork. U document linku je to takhle reseno,
                       * protoze documentLinky jsou "customize"vane a tak se u nich delano filtrovani jako clasic
                       criteria diky modelu. Ale celkem by to melo fungovat (strasne wtf to BYLO) */

                if (propertyCollectionSource != null)
                {
                    // Data sources and grouping are computed only on the first activation of this
                    // instance and reused after that. UpdateCriteriaByMasterObject depends on
                    // _dmsDataSources being set here.
                    if (_dmsDataSources == null)
                    {
                        ElrivioTypeInfo masterInfo = XpoCache.FindTypeInfo(DocumentLinkViewLogic.FindMasterObjectType(View));

                        _dmsDataSources = UnitOfWorkFactory.GetDmsRuntimeOptions().GetDataSources(masterInfo, true);
                        if (masterInfo.Source.Implements<IDocumentsSupported>())
                        {
                            bool any = _dmsDataSources.Any(x => x.IsPrimary);
                            if (!any)
                            {
                                // Walks up to the topmost ancestor type that still implements
                                // IDocumentsSupported. For example, if the master type and its
                                // parent both implement it but the grandparent does not, the
                                // parent is used. The path then becomes
                                // "<ParentToDocumentLink>Parent.Id = {Key}", with Parent replaced
                                // by that type's name.
                                ElrivioTypeInfo parent = masterInfo;
                                while (parent.Parent != null && parent.Parent.Source.Implements<IDocumentsSupported>())
                                {
                                    parent = parent.Parent;
                                }
                                var primary = new DmsDataSource("Přímo přiřazené", $"<{parent.Type.Name}ToDocumentLink>{parent.Type.Name}.Id = {{Key}}", true);
                                _dmsDataSources.Add(primary);
                            }
                        }

                        _dmsGrouping = UnitOfWorkFactory.GetDmsRuntimeOptions().GetGrouping(masterInfo, true);
                    }

                    // Aby se krititerium ve vnorenem ListView jelo s CollectionSource MasterObject Changed, 
                    // tak se zde nastaveni z neasistotou vo?at znova
                    if (listView.Editor is IDmsListEditor dmsListEditor)
                    {
                        dmsListEditor.DmsDataSources = _dmsDataSources;
                        dmsListEditor.DmsGrouping = _dmsGrouping;
                    }

                    propertyCollectionSource.MasterObjectChanged += CollectionSource_MasterObjectChanged;
                    UpdateCriteriaByMasterObject(propertyCollectionSource);
                }
            }
        }
        private void CollectionSource_MasterObjectChanged(object sender, EventArgs e)
        {
            var source = sender as PropertyCollectionSource;
            UpdateCriteriaByMasterObject(source);
        }
        private void UpdateCriteriaByMasterObject(PropertyCollectionSource collectionSource)
        {
            // Builds one criterion per data source and ORs them, so a document matches if any
            // source links it to the master. If the master object is missing, or is not both
            // IDocumentsSupported and ElrivioBaseObject, a single False criterion leaves the list
            // empty.
            List<CriteriaOperator> dsCriteria = new List<CriteriaOperator>(_dmsDataSources.Count);
            var masterObject = View.FindMasterObjectFromNestedListView(null) as IDocumentsSupported as ElrivioBaseObject;
            if (masterObject == null)
            {
                dsCriteria.Add(CriteriaOperator.Parse("False"));
            }
            else
            {
                foreach (DmsDataSource ds in _dmsDataSources)
                {
                    var composeCriteria = XPServerCollectionSourceCriteriaAttribute.ComposeCriteria(ds.Path, masterObject);
                    var parseCriteria = ObjectSpace.ParseCriteria(composeCriteria);
                    dsCriteria.Add(parseCriteria);
                }
            }

            collectionSource.Criteria["DmsDataSource"] = CriteriaOperator.Or(dsCriteria);
        }
        /// <summary>
        /// Returns the type of the object that owns the nested collection. For a member path of
        /// more than one step it takes the type of the next-to-last member: a path A.B.C leaves the
        /// loop at B and returns B's member type. A single-step path uses the collection source's
        /// MasterObjectType. Non-list views, non-property sources or an unresolved type give null,
        /// which throws unless throwIfNotFound is false.
        /// </summary>
        public static System.Type FindMasterObjectType(View view, bool throwIfNotFound = true)
        {
            System.Type masterType = null;
            if (view is ListView listView)
            {
                var propertyCollectionSource = listView.CollectionSource as PropertyCollectionSource;
                if (propertyCollectionSource != null)
                {
                    var members = propertyCollectionSource.MemberInfo.GetPath();
                    if (members != null && members.Count > 1)
                    {
                        DevExpress.ExpressApp.DC.IMemberInfo memberInfo = null;
                        for (int i = 0; i < members.Count - 1; i++)
                        {
                            memberInfo = members[i];
                        }
                        masterType = memberInfo?.MemberType;
                    }
                    else
                    {
                        masterType = propertyCollectionSource.MasterObjectType;
                    }
                }
            }

            if (masterType == null && throwIfNotFound)
            {
                throw new InvalidOperationException($"Master Object type was not found for View '{view.Id}'");
            }
            return masterType;
        }
    }
}
