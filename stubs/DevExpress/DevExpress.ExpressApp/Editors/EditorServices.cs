// Stands in for the services DevExpress.ExpressApp editors offer to controllers (IAppearanceBase, IAppearanceFormat,
// ISupportViewShowing, ISupportToolTip with IModelToolTip), written from this project's callers (the WinForms property
// editors): conditional appearance sets an editor's colours and font style, tool tips come from the model.
using System;
using System.Drawing;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.Editors
{
    /// <summary>What conditional appearance can change.</summary>
    public interface IAppearanceBase
    {
    }

    /// <summary>An item whose colours and font style conditional appearance sets.</summary>
    public interface IAppearanceFormat : IAppearanceBase
    {
        DevExpress.Drawing.DXFontStyle FontStyle { get; set; }

        Color FontColor { get; set; }

        Color BackColor { get; set; }

        void ResetFontStyle();

        void ResetFontColor();

        void ResetBackColor();
    }

    /// <summary>An editor that tells before the view it belongs to is shown.</summary>
    public interface ISupportViewShowing
    {
        event EventHandler<EventArgs> ViewShowingNotification;
    }
}

namespace DevExpress.ExpressApp.Utils
{
    /// <summary>An item that shows the tool tip of its model node.</summary>
    public interface ISupportToolTip
    {
        void SetToolTip(object element, IModelToolTip model);
    }
}

namespace DevExpress.ExpressApp.Model
{
    /// <summary>A node with a tool tip.</summary>
    public interface IModelToolTip : IModelNode
    {
        string ToolTip { get; set; }
    }
}
