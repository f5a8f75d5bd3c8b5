// Stands in for DevExpress.XtraBars.Docking and Docking2010 (dock panels and the document manager that shows views
// as tabs or MDI windows), written from this project's callers: the manager holds its views and documents; no
// docking engine.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraBars.Docking
{
    /// <summary>
    /// This class only holds its settings: no dock panels exist and nothing is docked, while
    /// DevExpress's DockManager creates and arranges dock panels on Form.
    /// </summary>
    public class DockManager : Component, ISupportInitialize
    {
        public DockManager() { }
        public DockManager(IContainer container) { container?.Add(this); }
        public BarAndDockingController Controller { get; set; }
        public ContainerControl Form { get; set; }
        public Docking2010.DocumentManager DocumentManager { get; set; }
        public StringCollection TopZIndexControls { get; } = new StringCollection();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class StringCollection : Collection<string>
    {
        public void AddRange(string[] values) { foreach (var v in values) Add(v); }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    public class DocumentManager : Component, ISupportInitialize
    {
        public DocumentManager() { }
        public DocumentManager(IContainer container) { container?.Add(this); }
        public BarAndDockingController BarAndDockingController { get; set; }
        public Control ClientControl { get; set; }
        public object MenuManager { get; set; }
        public DevExpress.Utils.DefaultBoolean ShowThumbnailsInTaskBar { get; set; }
        BaseView view;
        /// <summary>
        /// Setting View only records it, links it back to this manager and raises ViewChanged; no
        /// tabs or MDI windows are laid out, unlike DevExpress, which shows the view's documents in
        /// the client area.
        /// </summary>
        public BaseView View
        {
            get => view;
            set { if (view == value) return; view = value; if (value != null) value.Manager = this; ViewChanged?.Invoke(this, new ViewEventArgs(value)); }
        }
        public ViewCollection ViewCollection { get; } = new ViewCollection();
        Form mdiParent;
        /// <summary>The form that hosts the documents: it becomes an MDI container.</summary>
        public Form MdiParent { get => mdiParent; set { mdiParent = value; if (value != null) value.IsMdiContainer = true; } }
        public event ViewEventHandler ViewChanged;
        public void BeginInit() { }
        public void EndInit() { }
    }

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public class ViewCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }
    }

    /// <summary>A form that hosts the documents of a document manager.</summary>
    public interface IDocumentsHostWindow
    {
        DocumentManager DocumentManager { get; }
        bool DestroyOnRemovingChildren { get; }
        void Show();
        void Hide();
        void Close();
        event CancelEventHandler Closing;
        event EventHandler Closed;
    }

    public class ViewEventArgs : EventArgs
    {
        public ViewEventArgs(BaseView view) { View = view; }
        public BaseView View { get; }
    }

    public enum DocumentManagerStringId { WindowListCaption, ResetLayoutCaption, DockFloatWindowCaption, DockFloatAllWindowsCaption, CloseAllDocumentsCaption }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public class BaseView : Component, ISupportInitialize
    {
        public BaseView() { }
        public BaseView(IContainer container) { container?.Add(this); }
        public FloatingDocumentContainer FloatingDocumentContainer { get; set; }
        public DocumentManager Manager { get; internal set; }
        public BaseDocumentCollection Documents { get; } = new BaseDocumentCollection();
        public BaseViewController Controller => controller ?? (controller = new BaseViewController(this));
        BaseViewController controller;
        public BaseDocument ActiveDocument { get; internal set; }
        public void BeginInit() { }
        public void EndInit() { }
        public void BeginUpdate() { }
        public void EndUpdate() { }

        internal void OnDocumentActivated(BaseDocument document) { ActiveDocument = document; DocumentActivated?.Invoke(this, new DocumentEventArgs(document)); }
        internal void OnDocumentDeactivated(BaseDocument document) => DocumentDeactivated?.Invoke(this, new DocumentEventArgs(document));
        internal void OnDocumentRemoved(BaseDocument document) => DocumentRemoved?.Invoke(this, new DocumentEventArgs(document));
        internal void OnDocumentAdded(BaseDocument document) => DocumentAdded?.Invoke(this, new DocumentEventArgs(document));

        public event DocumentEventHandler DocumentActivated;
        public event DocumentEventHandler DocumentDeactivated;
        public event DocumentEventHandler DocumentAdded;
        public event DocumentEventHandler DocumentRemoved;
    }

    public class BaseDocumentCollection : Collection<BaseDocument>
    {
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    /// <summary>Activates and closes the documents of a view; a closed document's form is closed.</summary>
    public class BaseViewController
    {
        readonly BaseView view;
        public BaseViewController(BaseView view) { this.view = view; }

        public bool Activate(BaseDocument document)
        {
            if (document == null || !view.Documents.Contains(document)) return false;
            if (view.ActiveDocument != null && view.ActiveDocument != document) view.OnDocumentDeactivated(view.ActiveDocument);
            document.Form?.Activate();
            view.OnDocumentActivated(document);
            return true;
        }

        public bool Close(BaseDocument document)
        {
            // The document is removed without any DocumentClosing event, so a handler has no
            // chance to cancel; DevExpress raises DocumentClosing with a way to cancel before the
            // document is closed.
            if (!view.Documents.Remove(document)) return false;
            if (view.ActiveDocument == document) view.ActiveDocument = null;
            document.Form?.Close();
            view.OnDocumentRemoved(document);
            return true;
        }

        public void CloseAll() { foreach (var d in new System.Collections.Generic.List<BaseDocument>(view.Documents)) Close(d); }
    }

    public class BaseDocument : Component
    {
        public Control Control { get; set; }
        public Form Form => Control as Form;
        public string Caption { get; set; }
    }

    public delegate void DocumentEventHandler(object sender, DocumentEventArgs e);

    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }

    public enum FloatingDocumentContainer { Default, DocumentsHost }
    public enum PropertiesRestoreMode { All, ControlsOnly }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class TabbedView : BaseView
    {
        public TabbedView() { }
        public TabbedView(IContainer container) : base(container) { }
        public TabbedViewPageAppearance AppearancePage { get; } = new TabbedViewPageAppearance();
        public DocumentProperties DocumentProperties { get; } = new DocumentProperties();
        public DocumentGroupProperties DocumentGroupProperties { get; } = new DocumentGroupProperties();
        public BaseViewOptionsLayout OptionsLayout { get; } = new BaseViewOptionsLayout();
        public System.Windows.Forms.Padding Padding { get; set; }

        /// <summary>Shows the form as a tab: a document added (DocumentAdded), active whenever the form is
        /// (DocumentActivated/Deactivated), removed when the form is closed (DocumentRemoved).</summary>
        public Document AddDocument(Form form)
        {
            // No tab is drawn, and the form is neither shown nor made an MDI child: it is only
            // tracked as a document, while DevExpress shows it as a tab of the view.
            var document = new Document { Control = form, Caption = form.Text };
            Documents.Add(document);
            OnDocumentAdded(document);
            void Activate()
            {
                if (ActiveDocument == document || !Documents.Contains(document)) return;
                if (ActiveDocument != null) OnDocumentDeactivated(ActiveDocument);
                OnDocumentActivated(document);
            }
            form.Activated += (sender, e) => Activate();
            form.FormClosed += (sender, e) =>
            {
                if (!Documents.Remove(document)) return;
                if (ActiveDocument == document) ActiveDocument = null;
                OnDocumentRemoved(document);
            };
            Activate();
            return document;
        }
    }

    public class TabbedViewPageAppearance
    {
        public DevExpress.Utils.AppearanceObject Header { get; } = new DevExpress.Utils.AppearanceObject();
        public DevExpress.Utils.AppearanceObject HeaderHotTracked { get; } = new DevExpress.Utils.AppearanceObject();
    }

    public class DocumentProperties
    {
        public int MaxTabWidth { get; set; }
    }

    public class DocumentGroupProperties
    {
        public DevExpress.XtraTab.TabHeaderLocation HeaderLocation { get; set; }
        public DevExpress.XtraTab.TabOrientation HeaderOrientation { get; set; }
    }

    public class BaseViewOptionsLayout
    {
        public DevExpress.XtraBars.Docking2010.Views.PropertiesRestoreMode PropertiesRestoreMode { get; set; }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.NoDocuments
{
    public class NoDocumentsView : BaseView
    {
        public NoDocumentsView(IContainer container) : base(container) { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.NativeMdi
{
    public class NativeMdiView : BaseView
    {
        public NativeMdiView(IContainer container) : base(container) { }
    }

    /// <summary>A child form of the native MDI view.</summary>
    public class Document : BaseDocument { }
}
