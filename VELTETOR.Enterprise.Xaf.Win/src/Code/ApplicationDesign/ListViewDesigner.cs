/*
 * Builds the column layout of a list view model node from the class's visible members and discards
 * any existing columns. Ordinary list views get one column per member, ordered by detail-view
 * order index and then by name. Widths are measured from caption text, and the first eligible
 * column is sorted ascending. Lookup views get a chosen default member as the sorted first column,
 * followed by the other lookup members by name. UpdateHasCommentsDocumentsColumns moves the
 * comments and documents columns to the front of an existing layout, and both paths freeze indices
 * afterwards.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.XtraEditors;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Utils;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;

public partial class ListViewDesigner : XafViewDesigner {
    protected IModelListView Model { get; set; }
    private bool IsLookup { get; }
    /// <summary>
    /// Passed to the visible-member query; when not null, LayoutView leaves out the HasDocuments
    /// and HasComments columns.
    /// </summary>
    protected IModelMember ModelMember { get; }

    public ListViewDesigner(IModelListView modelListView, IModelMember modelMember) {
        ElrivioArgumentException.ThrowIfNull(modelListView, nameof(modelListView));

        Model = modelListView;
        // Selects the lookup branch in LayoutView and turns UpdateHasCommentsDocumentsColumns into
        // only freezing indices.
        IsLookup = modelListView.Id.EndsWith("_LookupListView");
        ModelMember = modelMember;
    }

    /// <summary>
    /// Lower width bound by member kind, checked in this order: string 70, bool 20, lookup member
    /// 70, enum 60, anything else 45.
    /// </summary>
    private int GetMinimumWidth(ElrivioMemberInfo memberInfo) {
        if (memberInfo.UnderlyingMemberType == typeof(string))
            return 70;
        if (memberInfo.UnderlyingMemberType == typeof(bool))
            return 20;
        if (memberInfo.MemberTypeInfo != null) // lookup property!
            return 70;
        if (memberInfo.UnderlyingMemberType.IsEnum)
            return 60;
        return 45;
    }

    public override void LayoutView() {
        // Existing columns are removed first, so manual column changes in the model are replaced.
        Model.Columns.ClearNodes();

        if (!IsLookup) {
            ElrivioMemberInfo[] visibleMembers = ModelStructureExtension.GetVisibleMembersInListView(Model.ModelClass.TypeInfo, ModelMember).ToArray();

            int columnIndex = 0;
            bool isSortOrderSet = false;
            Font defaultControlFont = WindowsFormsSettings.DefaultFont;

            foreach (ElrivioMemberInfo member in visibleMembers.OrderBy(x => DetailViewDesigner.GetOrderIndexForMemberInfo(x, null)).ThenBy(x => x.Name)) {
                if ((ModelMember != null) && (member.Name is "HasDocuments" or "HasComments")) {
                    // Within a Detail view, don't show the HasDocuments / HasComments column
                    continue;
                }

                IModelColumn column = Model.Columns.AddNode<IModelColumn>();

                column.PropertyName = member.Name;
                column.Id = member.Name;
                column.Index = columnIndex;
                // Width is the caption's pixel width in the default font plus 10; a caption
                // measuring 60 px gives 70, or 90 on the sorted column.
                column.Width = TextRenderer.MeasureText(column.Caption ?? column.PropertyName, defaultControlFont).Width + 10;

                if (column.PropertyName == "Name") {
                    if (column.Width < 180) {
                        column.Width = 180;
                    }
                }

                if (member.Name is "HasDocuments" or "HasComments") {
                    column.Width = 35;
                }
                else if ((columnIndex >= 0) && !isSortOrderSet) {
                    column.SortOrder = ColumnSortOrder.Ascending;
                    column.Width += 20;
                    isSortOrderSet = true;
                }

                // Applied last, after the Name minimum and the sort bonus; a bool caption
                // measuring 8 px gives 18, which is raised to 20.
                int minWidth = GetMinimumWidth(member);

                if (column.Width < minWidth)
                    column.Width = minWidth;

                ++columnIndex;
            }

            // With more than seven columns, auto width is switched off where the model supports
            // that setting.
            if (Model.Columns.Count > 7) {
                if (Model as IElrivioModelListView is {} modelListViewBO) {
                    modelListViewBO.IsColumnAutoWidthEnabled = false;
                }
            }
        }
        else {
            // Fallback order is the type's default member, then Name, Title, Caption and
            // DisplayName, each checked with CanBeDefaultMember; Id is taken whenever it exists,
            // unchecked.
            IMemberInfo defaultMember = Model.ModelClass.TypeInfo.DefaultMember;
            if (!CanBeDefaultMember(defaultMember)) {
                defaultMember = Model.ModelClass.TypeInfo.FindMember("Name");

                if (!CanBeDefaultMember(defaultMember)) {
                    defaultMember = Model.ModelClass.TypeInfo.FindMember("Title");

                    if (!CanBeDefaultMember(defaultMember)) {
                        defaultMember = Model.ModelClass.TypeInfo.FindMember("Caption");

                        if (!CanBeDefaultMember(defaultMember)) {
                            defaultMember = Model.ModelClass.TypeInfo.FindMember("DisplayName");

                            if (!CanBeDefaultMember(defaultMember))
                                defaultMember = Model.ModelClass.TypeInfo.FindMember("Id");
                        }
                    }
                }
            }

            // If nothing was found, the first visible lookup member is used; a type with none gets
            // no columns.
            if (defaultMember == null)
                defaultMember = Model.ModelClass.TypeInfo.GetVisibleMembersInLookupListView().FirstOrDefault();

            if (defaultMember != null) {
                int columnIndex = 0;
                IModelColumn column = Model.Columns.AddNode<IModelColumn>();

                column.PropertyName = defaultMember.Name;
                column.Id = defaultMember.Name;
                column.Index = columnIndex;
                column.SortOrder = ColumnSortOrder.Ascending;
                ++columnIndex;

                // Sobald eine Spalte als Default gesetzt wurde, muss diese als erste Spalte stehen; die übrigen Spalten werden nach Namen sortiert
                foreach (ElrivioMemberInfo member in Model.ModelClass.TypeInfo.GetVisibleMembersInLookupListView().Where(x => x.Name != defaultMember.Name).OrderBy(x => x.Name)) {
                    IModelColumn column2 = Model.Columns.AddNode<IModelColumn>();

                    column2.PropertyName = member.Name;
                    column2.Id = member.Name;
                    column2.Index = columnIndex;
                    ++columnIndex;
                }
            }
        }

        (Model as IElrivioModelListViewWin)?.UnboundColumns?.ClearNodes();

        // Keeps the assigned indices from being recalculated.
        Model.FreezeColumnIndices = true;
    }

    /// <summary>
    /// Shifts all existing columns right by two and places visible HasComments and HasDocuments at
    /// indexes 0 and 1, adding them if missing. If only one is visible, index 1 stays unused.
    /// </summary>
    internal void UpdateHasCommentsDocumentsColumns() {
        if (!IsLookup) {
            ElrivioMemberInfo[] visibleMembers = ModelStructureExtension.GetVisibleMembersInListView(Model.ModelClass.TypeInfo, ModelMember).Where(x => (x.Name is "HasComments" or "HasDocuments")).ToArray();

            // Sets new Column Index for all Columns
            foreach (IModelColumn column in Model.Columns) {
                // Columns with a null or negative index keep it.
                if (column?.Index >= 0)
                    column.Index += 2;
            }

            // Update HasDocuments and HasComments Column or add with new index
            int columnIndex = 0;
            foreach (ElrivioMemberInfo member in visibleMembers.OrderBy(x => DetailViewDesigner.GetOrderIndexForMemberInfo(x, null)).ThenBy(x => x.Name)) {
                // An existing column for this member was shifted above as well and gets its index
                // reset here.
                var column = Model.Columns.FirstOrDefault(x => x.PropertyName == member.Name);

                if (column == null) {
                    column = Model.Columns.AddNode<IModelColumn>();
                    column.Id = member.Name;
                    column.PropertyName = member.Name;
                }

                column.Index = columnIndex;

                if (column.PropertyName is "HasDocuments" or "HasComments") {
                    column.Width = 35;
                }

                int minWidth = GetMinimumWidth(member);

                if (column.Width < minWidth)
                    column.Width = minWidth;

                ++columnIndex;
            }
        }

        Model.FreezeColumnIndices = true;
    }

    /// <summary>
    /// Rejects null and the three author and owner name members. Under client-side access any other
    /// member qualifies; otherwise it must be persistent or aliased.
    /// </summary>
    private bool CanBeDefaultMember(IMemberInfo memberInfo) {
        if ((memberInfo == null) || (memberInfo.Name is "ObjectAuthorName" or "ObjectLastUpdateAuthorName" or "ObjectOwnerName"))
            return false;

        if (Model.DataAccessMode == CollectionSourceDataAccessMode.Client)
            return true;

        return memberInfo.IsAliased || memberInfo.IsPersistent;
    }

    /// <summary>
    /// A missing class or type info gives false.
    /// </summary>
    internal bool CanBeLayouted() {
        if (Model.ModelClass?.TypeInfo?.IsPersistent == true) {
            return true;
        }

        return false;
    }
}
