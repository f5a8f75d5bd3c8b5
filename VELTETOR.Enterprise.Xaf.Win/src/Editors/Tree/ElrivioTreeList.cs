/*
 * Sets up a read-only tree list for the chooser and builds its columns from a tree type
 * configuration. The constructor turns off editing, filtering and the find panel, and focuses
 * whole rows. When a name column is configured, InitColumns adds a hidden sorting column and the
 * name column, then adds the additional columns. SetSortingColumns switches between sorting by
 * root index and then name, or by name alone, and needs both columns that InitColumns creates.
 */
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Tree
{
    public class ElrivioTreeList : TreeList
    {
        public ElrivioTreeList()
        {
            this.OptionsFilter.AllowFilterEditor = false;
            this.OptionsFind.AllowFindPanel = false;
            this.OptionsView.ShowIndicator = false;
            this.OptionsView.ShowAutoFilterRow = false;
            this.OptionsView.ShowHorzLines =
            this.OptionsView.ShowVertLines =
            this.OptionsView.ShowFirstLines = true;
            this.OptionsBehavior.Editable = false;
            this.OptionsBehavior.EnableFiltering = false;
            this.OptionsView.FocusRectStyle = DrawFocusRectStyle.RowFullFocus;
            this.OptionsSelection.MultiSelectMode = TreeListMultiSelectMode.RowSelect;
            // Checking a node does not cascade to its children or parents, and no indeterminate
            // state appears, so each checked node stands for itself.
            this.OptionsBehavior.AllowRecursiveNodeChecking = false;
            this.OptionsBehavior.AllowIndeterminateCheckState = false;
            this.OptionsView.RowImagesShowMode = RowImagesShowMode.InCell;
        }

        TreeListColumn nameColumn;
        TreeListColumn sortingColumn;

        /// <summary>
        /// With a virtual root, roots are ordered by the hidden sorting index, with ties broken by
        /// name. Otherwise the sorting column's order is cleared and the name alone decides.
        /// </summary>
        public void SetSortingColumns(bool isRootVirtual)
        {
            if (isRootVirtual)
            {
                sortingColumn.SortOrder = SortOrder.Ascending;
                sortingColumn.SortIndex = 0;
                nameColumn.SortIndex = 1;
                nameColumn.SortOrder = SortOrder.Ascending;
            }
            else
            {
                nameColumn.SortIndex = 0;
                nameColumn.SortOrder = SortOrder.Ascending;
                sortingColumn.SortOrder = SortOrder.None;
            }
        }

        public void InitColumns(XafTreeTypeConfiguration configuration)
        {
            int visibleIndex = 0;

            var elrivioType = XpoCache.FindTypeInfo(configuration.Type);

            if (configuration.NameColumn != null)
            {
                // The hidden column is bound to the _sortingColumn field; VisibleIndex -1 keeps it
                // out of view while it still takes part in sorting.
                sortingColumn = this.Columns.AddField("_sortingColumn");
                sortingColumn.Caption = "RootSortingIndex";
                sortingColumn.VisibleIndex = -1;
                sortingColumn.OptionsColumn.AllowSort = false;
                sortingColumn.OptionsColumn.ShowInCustomizationForm = false;
                this.Columns.Add(sortingColumn);

                nameColumn = this.Columns.AddField("Name");
                nameColumn.Caption = configuration.NameColumn.GetCaption();
                nameColumn.VisibleIndex = visibleIndex;
                // Users cannot sort any column, so the order set by SetSortingColumns stays in
                // force.
                nameColumn.OptionsColumn.AllowSort = false;
                if (configuration.NameColumn.Width != null)
                {
                    nameColumn.Width = this.ScaleDPI.ScaleHorizontal(configuration.NameColumn.Width.Value);
                }

                this.Columns.Add(nameColumn);

                visibleIndex++;
                this.SetSortingColumns(true);
            }

            // Additional columns follow the name column in configuration order; without a name
            // column, they start at visible index 0.
            foreach (var column in configuration.AdditionalColumns)
            {
                var c = this.Columns.AddField(column.Name);
                c.Caption = column.GetCaption();
                c.VisibleIndex = visibleIndex;
                c.OptionsColumn.AllowSort = false;
                if (column.Width != null)
                {
                    c.Width = this.ScaleDPI.ScaleHorizontal(column.Width.Value);
                }

                // Enum-typed members get an enum editor for display. A member the expression does
                // not resolve to keeps the default editor.
                var member = elrivioType.FindMember(column.Expression, false);
                if (member != null && member.UnderlyingMemberType.IsEnum)
                {
                    var rteEnum = new DevExpress.ExpressApp.Win.Editors.RepositoryItemEnumEdit(member.UnderlyingMemberType);
                    c.ColumnEdit = rteEnum;
                }

                this.Columns.Add(c);

                visibleIndex++;
            }
        }
    }
}
