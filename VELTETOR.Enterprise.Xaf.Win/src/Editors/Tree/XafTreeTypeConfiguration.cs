/*
 * Holds the settings a tree chooser uses for one persistent type. These are the type's cached
 * info, a Name column whose caption is looked up from the translation cache, extra columns, a
 * parent property name and a static validity criteria. InitTreeChooser wraps a factory so that
 * each chooser it creates receives the criteria that is current when the chooser is made.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Tree
{
    public class XafTreeTypeConfiguration
    {
        public XafTreeTypeConfiguration(Type type)
        {
            TypeInfo = XpoCache.FindTypeInfo(type);
            NameColumn = new TreeChooserColumn
            {
                Name = "Name",
                Expression = "Name",
                GetCaption = () => XpoCache.FindTranslation(Type, "Name", (string)null),
                Width = 220
            };
        }

        public ElrivioTypeInfo TypeInfo { get; }

        public Type Type => TypeInfo.Type;

        public string ParentPropertyName { get; set; }

        public TreeChooserColumn NameColumn { get; }

        public Func<IElrivioSession, ITreeChooser> CreateTreeChooserFunc { get; private set; }

        public CriteriaOperator StaticIsValidCriteria { get; set; }

        public List<TreeChooserColumn> AdditionalColumns { get; } = new List<TreeChooserColumn>(3);

        public void AppendStaticCriteria(CriteriaOperator criteria)
        {
            if (StaticIsValidCriteria is null)
            {
                StaticIsValidCriteria = criteria;
                return;
            }

            // Each further call ANDs onto what is already there; for example, appending A and then
            // B leaves A And B.
            StaticIsValidCriteria = CriteriaOperator.And(StaticIsValidCriteria, criteria);
        }

        public void InitTreeChooser(Func<IElrivioSession, TreeChooser> createFunction)
        {
            CreateTreeChooserFunc = session =>
            {
                TreeChooser treeChooser = createFunction(session);
                // StaticIsValidCriteria is read inside the lambda, so criteria appended after
                // InitTreeChooser still reach choosers created later.
                treeChooser.StaticIsValidCriteria = StaticIsValidCriteria;
                return treeChooser;
            };
        }
    }
}
