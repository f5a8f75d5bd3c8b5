// Stands in for the token editor and the range control of DevExpress.XtraEditors, written from this project's callers:
// a token edit keeps its tokens and selected values; a range control keeps its selected range and its client.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TokenEdit : BaseEdit
    {
        public new RepositoryItemTokenEdit Properties => (RepositoryItemTokenEdit)base.Properties;
        protected override RepositoryItem CreateRepositoryItemCore() => new RepositoryItemTokenEdit();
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

    public class TokenEditCustomDrawTokenBackgroundEventArgs : EventArgs { }

    public enum TokenEditMode { Default, Manual, TokenList }
    public enum TokenEditValueType { Default, String, List }

    public class RangeControl : BaseControl
    {
        public RangeControlRange SelectedRange { get; set; }
        public object Client { get; set; }
        public RangeControlSelectionType SelectionType { get; set; }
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
    }

    public class RangeControlRulerHeaderHitInfo : RangeControlHitInfo
    {
        public RangeControlRulerHeaderHitInfo(Point hitPoint) : base(hitPoint) { }
        public ScaleBasedRangeControlHitTest HitTest { get; set; }
    }

    public class ScaleBasedRangeControlClient { }

    public class ScaleBasedRangeControlViewInfo
    {
        public ScaleBasedRangeControlViewInfo(ScaleBasedRangeControlClient client, RangeControl rangeControl) { Client = client; RangeControl = rangeControl; }
        public ScaleBasedRangeControlClient Client { get; }
        public RangeControl RangeControl { get; }
    }

    public enum RangeControlSelectionType { Flag, Thumb, ThumbAndFlag }
    public enum ScaleBasedRangeControlHitTest { None, Ruler, Scale }

    public class TextEditCustomHighlightTextEventArgs : EventArgs
    {
        public TextEditCustomHighlightTextEventArgs(string text) { Text = text; }
        public string Text { get; }
    }

    public class QueryIsSearchColumnEventArgs : EventArgs { }
}
