// Stands in for the token editor and the range control of DevExpress.XtraEditors, written from this project's callers:
// a token edit keeps its tokens and selected values; a range control keeps its selected range and its client.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TokenEdit : BaseEdit, TextEditController.ITextEditControllerOwner
    {
        readonly TextEditController editController = new TextEditController();
        TextEditController TextEditController.ITextEditControllerOwner.EditController => editController;

        /// <summary>Keeps the text typed for the next token: a backspace takes one character back, a separator or
        /// Enter ends it.</summary>
        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled) return;
            var text = editController.Text;
            if (e.KeyChar == '\b') editController.Text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
            else if (e.KeyChar == '\r' || Properties.Separators.Contains(e.KeyChar.ToString())) editController.Text = "";
            else if (!char.IsControl(e.KeyChar)) editController.Text = text + e.KeyChar;
        }

        public new RepositoryItemTokenEdit Properties => (RepositoryItemTokenEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemTokenEdit();
        /// <summary>
        /// The stub never raises this event, because it draws no tokens, while the DevExpress
        /// TokenEdit raises it as it paints each token's background.
        /// </summary>
        public event EventHandler<TokenEditCustomDrawTokenBackgroundEventArgs> CustomDrawTokenBackground;
        /// <summary>The selection is the edit value, so every value change reports the selected items as reset.</summary>
        public event System.ComponentModel.ListChangedEventHandler SelectedItemsChanged;
        protected override void OnEditValueChanged() { base.OnEditValueChanged(); SelectedItemsChanged?.Invoke(this, new System.ComponentModel.ListChangedEventArgs(System.ComponentModel.ListChangedType.Reset, -1)); }
    }

    /// <summary>The text an editor is being typed into.</summary>
    public class TextEditController
    {
        public interface ITextEditControllerOwner { TextEditController EditController { get; } }
        public string Text { get; set; } = "";
    }

    public class TokenEditToken
    {
        public TokenEditToken(string description, object value) { Description = description; Value = value; }
        public string Description { get; set; }
        public object Value { get; set; }
    }

    public class TokenEditTokenCollection : Collection<TokenEditToken> { }

    public class TokenEditValidateTokenEventArgs : EventArgs
    {
        public TokenEditValidateTokenEventArgs(string description) { Description = description; }
        public string Description { get; }
        public object Value { get; set; }
        public bool IsValid { get; set; }
    }

    public class TokenEditCustomDrawTokenBackgroundEventArgs : EventArgs
    {
        public DevExpress.Utils.Drawing.GraphicsCache Cache { get; set; }
        public Rectangle Bounds { get; set; }
        public TokenEditTokenInfo Info { get; set; }
        /// <summary>
        /// This does nothing in the stub, unlike DevExpress, where it paints the token's standard
        /// background.
        /// </summary>
        public void DefaultDraw() { }
    }

    public class TokenEditTokenInfo
    {
        public TokenEditToken Token { get; set; }
    }

    public enum TokenEditMode { Default, Manual, TokenList }
    public enum TokenEditValueType { Default }

    /// <summary>Selects a range of its client's scale; the selection raises RangeChanged.</summary>
    public class RangeControl : BaseControl
    {
        RangeControlRange selectedRange;
        public RangeControlRange SelectedRange
        {
            get => selectedRange;
            set { selectedRange = value; RangeChanged?.Invoke(this, new RangeControlRangeEventArgs { Range = value }); }
        }
        public object Client { get; set; }
        public RangeControlSelectionType SelectionType { get; set; }
        public bool AllowAnimation { get; set; }
        public bool AllowPanMode { get; set; }
        public bool AllowSelection { get; set; } = true;
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
        public DevExpress.Utils.DefaultBoolean UseDirectXPaint { get; set; }
        public double VisibleRangeMaximumScaleFactor { get; set; } = 1;
        /// <summary>
        /// This has an empty body in the stub, so the view is not scrolled to the selected range as
        /// the DevExpress RangeControl does.
        /// </summary>
        public void CenterRangeInViewPort(bool animated) { }
        protected void UpdateRealRange() => Invalidate();
        public event RangeChangedEventHandler RangeChanged;
    }

    public class RangeControlRange
    {
        public RangeControlRange() { }
        public RangeControlRange(object minimum, object maximum) { Minimum = minimum; Maximum = maximum; }
        public object Minimum { get; set; }
        public object Maximum { get; set; }
    }

    public class RangeControlRangeEventArgs : EventArgs
    {
        public RangeControlRange Range { get; set; }
    }

    public delegate void RangeChangedEventHandler(object sender, RangeControlRangeEventArgs range);

    public class RangeControlHitInfo
    {
        public RangeControlHitInfo(Point hitPoint) { HitPoint = hitPoint; }
        public Point HitPoint { get; }
        public bool AllowSelection { get; set; } = true;
    }

    public enum RangeControlSelectionType { Flag, Thumb }

    /// <summary>Lets a handler colour ranges of an editor's text; the ranges are kept.</summary>
    public class TextEditCustomHighlightTextEventArgs : EventArgs
    {
        public TextEditCustomHighlightTextEventArgs(string text) { Text = text; }
        public string Text { get; }
        public System.Collections.Generic.List<Tuple<int, int, System.Drawing.Color>> Ranges { get; } = new System.Collections.Generic.List<Tuple<int, int, System.Drawing.Color>>();
        public void HighlightRange(int start, int length, System.Drawing.Color foreColor) => Ranges.Add(Tuple.Create(start, length, foreColor));
    }

    public class QueryIsSearchColumnEventArgs : EventArgs
    {
        public QueryIsSearchColumnEventArgs(string fieldName) { FieldName = fieldName; IsSearchColumn = true; }
        public string FieldName { get; }
        public bool IsSearchColumn { get; set; }
    }
}
