using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraTreeList.Nodes;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Tree;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// Hierarchy: an organization unit is moved under another parent, shown in its tree, and linked from
/// the tree, each from its action.
/// </summary>
public sealed partial class WinApplicationTests
{
    // the tree chooser (a modal window): the user clicks the node of the named unit and accepts
    private static void ChooseInTree(XafApplication app, string name)
    {
        var dialog = app.ShowViewStrategy.Windows.Last();
        var tree = ((DetailView)dialog.View!).GetItems<TreeChooserPropertyEditor>().Single();
        tree.TreeList.FocusedNode = Nodes(tree.TreeList.Nodes).First(n => ((TreeChooserNode)n.Tag).Name == name);
        dialog.GetController<DialogController>().AcceptAction.DoExecute();
    }

    private static IEnumerable<TreeListNode> Nodes(IEnumerable<TreeListNode> nodes) =>
        nodes.SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

    [Fact]
    public void An_organization_unit_is_moved_to_another_parent_shown_in_its_tree_and_linked_from_the_tree()
    {
        RecreateDatabase();
        string? shown = null;
        RunAsAdmin(app =>
        {
            var objectSpace = app.CreateObjectSpace(typeof(OrganizationUnit));
            var plant = objectSpace.CreateObject<OrganizationUnit>();
            plant.Name = "Plant";
            var hall = objectSpace.CreateObject<OrganizationUnit>();
            hall.Name = "Hall";
            hall.ParentItem = plant;
            var line = objectSpace.CreateObject<OrganizationUnit>();
            line.Name = "Line 1";
            line.ParentItem = hall;
            var type = objectSpace.CreateObject<OrganizationUnitType>();
            type.Name = "Production";
            objectSpace.CommitChanges();

            // the line moves from the hall to the plant: the user picks the plant in the tree
            var units = ShowListView<OrganizationUnit>(app);
            var hierarchy = units.GetController<IHierarchySupportedViewController>();
            SelectRow(units, units.View!.ObjectSpace.GetObject(line));
            using (CloseWhenShown<System.Windows.Forms.Form>(form => ChooseInTree(app, "Plant")))
                hierarchy.MoveInHierarchyAction.DoExecute();

            // the line shown in its tree: the user opens the plant from there
            SelectRow(units, units.View!.ObjectSpace.GetObjects<OrganizationUnit>().Single(u => u.Name == "Line 1"));
            using (CloseWhenShown<System.Windows.Forms.Form>(form => ChooseInTree(app, "Plant")))
                hierarchy.ShowInHierarchyAction.DoExecute();
            shown = (app.ShowViewStrategy.Windows.Last().View?.CurrentObject as OrganizationUnit)?.Name;

            // the unit type's units: the user links the plant from the tree
            var types = ShowDetailView<OrganizationUnitType>(app);
            var typeUnits = ((DetailView)types.View!).GetItems<ListPropertyEditor>().Single(e => e.MemberInfo.Name == "OrganizationUnits");
            var link = typeUnits.Frame.GetController<IHierarchySupportedViewController>().LinkFromHierarchyAction;
            using (CloseWhenShown<System.Windows.Forms.Form>(form => ChooseInTree(app, "Plant")))
                link.DoExecute();
            types.View.ObjectSpace.CommitChanges();
        });

        Assert.Equal("Hall Plant, Line 1 Plant", Execute(database, "select string_agg(c.\"Name\" || ' ' || p.\"Name\", ', ' order by c.\"Name\") from \"Party\" c join \"Party\" p on p.\"Id\" = c.\"ParentItem\""));
        Assert.Equal("Plant", shown);
        Assert.Equal("Plant", Execute(database, "select string_agg(\"Name\", ', ') from \"Party\" where \"OrganizationUnitType\" is not null"));
    }
}
