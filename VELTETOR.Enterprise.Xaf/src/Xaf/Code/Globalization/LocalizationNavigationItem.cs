/*
 * Wraps a model navigation item so a translated caption is written straight to its node.
 * TargetClassType drives the namespace filter when an aspect is cloned for translation.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization;

public class LocalizationNavigationItem : LocalizationItem, INodeWithCaption {

    public IModelNavigationItem Node { get; }
    public string ItemPath { get; set; }
    public bool LockTranslation { get; set; }
    public string TargetClassType { get; set; }

    public LocalizationNavigationItem(IModelNavigationItem modelNavigationItem) : base() {
        Node = modelNavigationItem;
    }

    public void SetCaption(string caption) {
        Node.Caption = caption;
    }

    /// <summary>
    /// Uses ItemPath, or the inherited Name when ItemPath is null; e.g. ItemPath "Default/Orders"
    /// gives "Navigation_Default/Orders".
    /// </summary>
    public override string GetKey() {
        return $"Navigation_{ItemPath ?? Name}";
    }
}
