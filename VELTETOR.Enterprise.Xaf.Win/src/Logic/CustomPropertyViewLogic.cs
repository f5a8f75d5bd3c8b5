/*
 * Narrows the custom-properties list inside the add-custom-column dialog to properties whose
 * schema supports the object type the dialog currently targets. On activation the view id and
 * collection-source checks pick out that nested list. The filter is applied once at that point,
 * and the logic subscribes to the dialog's PropertyChanged so that later changes to Path or Source
 * rebuild it. Deactivation walks the same checks to unsubscribe. Each rebuild writes to one fixed
 * key in the collection source's Criteria, so a new filter replaces the old one and filters never
 * pile up.
 */
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class CustomPropertyViewLogic : ElrivioWinViewLogic
    {
        public CustomPropertyViewLogic()
        {
            // Ties this logic to CustomProperty list views; the view id test in OnActivated
            // narrows it further to the dialog's nested list.
            TargetObjectType = typeof(CustomProperty);
            ViewType = ViewType.ListView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Other CustomProperty list views get only the base activation; they receive no filter
            // and no subscription.
            if ((View.Id == "AddCustomColumnDialog_CustomProperties_ListView")
                && (IsListView(out var listView)))
            {
                if (listView.CollectionSource is PropertyCollectionSource source)
                {
                    if (source.MasterObject is AddCustomColumnDialog dialog)
                    {
                        // Filters at once so the list is correct before the user touches Path or
                        // Source; the subscription below keeps it current afterwards.
                        ApplyCriteriaToListView(dialog);
                        dialog.PropertyChanged += Dialog_PropertyChanged;
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            // The same chain of checks finds the dialog again so its handler can be removed;
            // otherwise the dialog would keep calling into this logic after deactivation.
            if ((View.Id == "AddCustomColumnDialog_CustomProperties_ListView")
                && (IsListView(out var listView)))
            {
                if (listView.CollectionSource is PropertyCollectionSource source)
                {
                    if (source.MasterObject is AddCustomColumnDialog dialog)
                    {
                        dialog.PropertyChanged -= Dialog_PropertyChanged;
                    }
                }
            }

            base.OnDeactivated();
        }

        private void Dialog_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender is AddCustomColumnDialog dialog)
            {
                // Only these two properties feed into the filter, so changes to any other property
                // do not rebuild it.
                if (e.PropertyName == "Path" || e.PropertyName == "Source")
                {
                    ApplyCriteriaToListView(dialog);
                }
            }
        }

        private void ApplyCriteriaToListView(AddCustomColumnDialog dialog)
        {
            // When Source is not CustomSchema nothing is written, and any criterion stored earlier
            // under the key stays in place.
            if (IsListView(out var listView)
                && (dialog.Source == CustomColumnSource.CustomSchema))
            {
                BusinessModelType[]? parents = null;
                var criteria = (CriteriaOperator?)null;
                var criteria2 = (CriteriaOperator?)null;

                // With no path item selected, the chain starts from the dialog's expression type;
                // otherwise it starts from the selected item's object type. In both cases the type
                // itself is included, and parents[0] later serves as the base for the child
                // lookup.
                if (dialog.Path.SelectedItem.Value is null)
                {
                    parents = dialog.ExpressionTypeSource
                        .ToBusinessModelType()
                        .GetAllParents(includingSelf: true)
                        .ToArray();
                }
                else
                {
                    parents = dialog.Path.SelectedItem.Value.ObjectType
                        .GetAllParents(includingSelf: true)
                        .ToArray();
                }

                // nameof yields the path "CustomPropertySchema.SupportedObjectType", so every
                // criterion below compares the schema's supported object type.
                var prop = new OperandProperty($"{nameof(CustomProperty.CustomPropertySchema)}.{nameof(CustomPropertySchema.SupportedObjectType)}");

                // A single type gets plain equality rather than a one-element In; for example [A]
                // gives SupportedObjectType = A, while [C, B, A] gives SupportedObjectType In (C,
                // B, A).
                if (parents.Length == 1)
                {
                    criteria = new BinaryOperator(prop, new OperandValue(parents[0]), BinaryOperatorType.Equal);
                }
                else
                {
                    criteria = new InOperator(prop, parents.Select(x => new OperandValue(x)));
                }

                // If any type in the chain implements ICustomPropertiesSupported, a second
                // criterion is built. It matches properties with PropertyType < 2 whose schema
                // supports a child of parents[0], excluding parents[0] itself.
                if (parents.Any(x => x.SystemTypeInfo.Implements<ICustomPropertiesSupported>()))
                {
                    var criteriaPropertyType = CriteriaOperator.Parse("PropertyType < 2");
                    var criteriaSchemaParentPath = (CriteriaOperator?)null;
                    var allChildren = parents[0].GetAllChildren(includingSelf: false).ToArray();

                    if (allChildren.Length == 1)
                    {
                        criteriaSchemaParentPath = new BinaryOperator(prop, new OperandValue(allChildren[0]), BinaryOperatorType.Equal);
                    }
                    else
                    {
                        criteriaSchemaParentPath = new InOperator(prop, allChildren.Select(x => new OperandValue(x)));
                    }

                    criteria2 = CriteriaOperator.And(criteriaPropertyType, criteriaSchemaParentPath);
                }
                else
                {
                    criteria2 = null;
                }

                if (criteria2 is not null)
                {
                    // The criteria are OR-ed, so the list shows properties from the type chain
                    // plus the qualifying child-type properties.
                    criteria = CriteriaOperator.Or(criteria, criteria2);
                }

                listView.CollectionSource.Criteria["Custom schema path criteria"] = criteria;
            }
        }
    }
}
