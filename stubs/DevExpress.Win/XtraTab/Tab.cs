// Stands in for DevExpress.XtraTab (a tab control of tab pages), written from this project's callers, over the
// WinForms TabControl.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabControl : TabControl, ISupportInitialize
    {
        public XtraTabPage SelectedTabPage { get => SelectedTab as XtraTabPage; set => SelectedTab = value; }
        public int SelectedTabPageIndex { get => SelectedIndex; set => SelectedIndex = value; }
        /// <summary>The space inside the control's border (the WinForms tab control's own Padding is that of the tab headers).</summary>
        public new Padding Padding { get => ((Control)this).Padding; set => ((Control)this).Padding = value; }
        public new XtraTabPageCollection TabPages => new XtraTabPageCollection(base.TabPages);
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>The tab pages of a tab control.</summary>
    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        readonly TabControl.TabPageCollection pages;
        internal XtraTabPageCollection(TabControl.TabPageCollection pages) { this.pages = pages; }
        public void AddRange(XtraTabPage[] pages) => this.pages.AddRange(pages);
        public IEnumerator<XtraTabPage> GetEnumerator() => pages.OfType<XtraTabPage>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class XtraTabPage : TabPage
    {
        bool pageVisible = true;
        TabControl owner;
        int index;

        /// <summary>Whether the page is among its control's tabs: a hidden page leaves the tabs and comes back at its place.</summary>
        public bool PageVisible
        {
            get => pageVisible;
            set
            {
                if (value == pageVisible) return;
                pageVisible = value;
                if (!value)
                {
                    owner = Parent as TabControl;
                    index = owner?.TabPages.IndexOf(this) ?? 0;
                    owner?.TabPages.Remove(this);
                }
                else owner?.TabPages.Insert(System.Math.Min(index, owner.TabPages.Count), this);
            }
        }
    }

    public enum TabHeaderLocation { Top, Bottom, Left, Right }
    public enum TabOrientation { Default, Horizontal, Vertical }
}
