using System;
using VELTETOR.Utils.Metadata;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Code.Tags;

/// <summary>
/// Tag attached to a view. It is IDisposable, so whoever holds it must dispose it.
/// </summary>
public interface IViewTag : IDisposable, ICustomMetadataProvider
{
    public XafViewType ViewType { get; }
    public View View { get; }


    /// <summary>
    /// Each bare check has an out overload that returns the typed view, or null when the view is a
    /// different kind.
    /// </summary>
    public bool IsDetailView();
    public bool IsListView();
    public bool IsDashboardView();


    /// <summary>
    /// Vraci DetailView, pokud je pohled je DetailView, jinak null.
    /// </summary>
    /// <param name="detailView">Vraci DetailView, pokud je pohled je DetailView, jinak null.</param>
    /// <returns></returns>
    public bool IsDetailView(out DetailView detailView);


    /// <summary>
    /// Vraci ListView, pokud je pohled je ListView, jinak null.
    /// </summary>
    /// <param name="listView">Vraci ListView, pokud je pohled je ListView, jinak null.</param>
    /// <returns></returns>
    public bool IsListView(out ListView listView);


    /// <summary>
    /// Vraci DashboardView, pokud je pohled je DashboardView, jinak null.
    /// </summary>
    /// <param name="dashboardView">Vraci DashboardView, pokud je pohled je DashboardView, jinak null.</param>
    /// <returns></returns>
    public bool IsDashboardView(out DashboardView dashboardView);


    /// <summary>
    /// Nullable, so callers must handle a view without a known list editor.
    /// </summary>
    public KnownListEditorType? ListEditorType { get; }
    public ElrivioTypeInfo TypeInfo { get; }
}
