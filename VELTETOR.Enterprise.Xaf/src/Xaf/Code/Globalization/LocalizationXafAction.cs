/*
 * Wraps a model action so a translated caption is written straight to its node. FullName, not
 * TargetClassType, drives the namespace filter during cloning, and the key depends only on the
 * node's Id.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization;

public class LocalizationXafAction : LocalizationItem, INodeWithCaption {

    public IModelAction Node { get; }
    public string FullName { get; set; }
    public bool LockTranslation { get; set; }
    public string TargetClassType { get; set; }

    public LocalizationXafAction(IModelAction node) : base() {
        Node = node;
    }

    public void SetCaption(string caption) {
        Node.Caption = caption;
    }

    /// <summary>
    /// Reads Node.Id with no null check, so Node must be set.
    /// </summary>
    public override string GetKey() {
        return $"XafAction_{Node.Id}";
    }
}
