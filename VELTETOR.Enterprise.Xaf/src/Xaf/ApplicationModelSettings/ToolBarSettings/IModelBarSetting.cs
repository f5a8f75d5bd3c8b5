/*
 * Describes one toolbar as a keyed list item, identified by Name, with its visibility and its
 * docking column, row and offset.
 */
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings
{
    [KeyProperty("Name")]
    public interface IModelBarSetting : IModelNode
    {
        string Name { get; set; }


        bool Visible { get; set; }


        int DockCol { get; set; }


        int DockRow { get; set; }


        int Offset { get; set; }
    }
}
