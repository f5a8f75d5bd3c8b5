/*
 * Application-model extension that gives a grid column an anchor side, left, right or none,
 * defaulting to None.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
namespace VELTETOR.Enterprise.Persistent.Impl.UI
{
    public interface IGridViewColumnAnchor : IModelNode
    {
        [DefaultValue(UnifiedFixedStyle.None)]
        UnifiedFixedStyle ColumnAnchor { get; set; }
    }

    public enum UnifiedFixedStyle
    {
        None,
        Left,
        Right
    }
}
