using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using VELTETOR.Enterprise.Xaf.Win.ViewManagement;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

/// <summary>
/// Rozšíření pracující s pohledy a jejich prvky.
/// </summary>
public static class WinViewExtension
{
    /// <summary>
    /// Vrací aktivní filtr z pohledu seznamu <paramref name="listView" />.
    /// </summary>
    public static string GetActiveFilter(this ListView listView,
        bool throwExceptionIfActiveFilterIsNotSupported = false)
    {
        // Only editors whose wrapper implements IActiveFilteringEditor expose an active filter;
        // any other editor falls through to the flag check.
        if (ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IActiveFilteringEditor wrapper)
            return wrapper.GetFilter();

        // With the flag off, an unsupported editor yields null rather than an exception, so
        // callers must treat null as "not available" as well as "no filter".
        if (throwExceptionIfActiveFilterIsNotSupported)
            throw new InvalidOperationException($"{listView.Editor} is not supported for method ListView.GetActiveFilter()");

        return null;
    }

    /// <summary>
    /// Nastaví aktivní filtr v pohledu seznamu <paramref name="listView" />.
    /// </summary>
    public static void SetActiveFilter(this ListView listView, CriteriaOperator criteriaOperator)
    {
        // A list view whose editor is not yet created is skipped silently; only an existing editor
        // without filtering support throws.
        if (listView.Editor == null)
            return;

        if (ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IActiveFilteringEditor wrapper)
            wrapper.SetFilter(criteriaOperator);
        else
            throw new NotSupportedException($"'{listView.Editor}' is not supported for method ListView.SetActiveFilter()");
    }

    /// <summary>
    /// Nastaví aktivní filtr v pohledu seznamu <paramref name="listView" />.
    /// </summary>
    public static void SetActiveFilter(this ListView listView, string filter)
    {
        // Same rule as the criteria overload: no editor means no-op, an unsupported editor means
        // NotSupportedException.
        if (listView.Editor == null)
            return;

        if (ElrivioEditorManagerWin.GetListEditorWrapper(listView) is IActiveFilteringEditor wrapper)
            wrapper.SetFilter(CriteriaOperator.Parse(filter));
        else
            throw new NotSupportedException($"'{listView.Editor}' is not supported for method ListView.SetActiveFilter()");
    }

    /// <summary>
    /// Je vyvolat obnovení dat všech otevřených objektových prostorů.
    /// </summary>
    public static void RefreshAllOpenedViews(this XafApplication application)
    {
        // Refreshes every open view, including those holding unsaved changes, which are then
        // reloaded.
        application.RefreshAllOpenedViews(false);
    }

    /// <summary>
    /// Je vyvolat obnovení dat všech otevřených objektových prostorů.
    /// </summary>
    public static void RefreshAllOpenedViews(this XafApplication application,
        bool isOpenedViewsWithModifiedDataIgnored)
    {
        // The cast below assumes the show-view strategy is a WinShowViewStrategyBase; any other
        // strategy fails with InvalidCastException.
        ElrivioArgumentException.ThrowIfNull(application);

        // Closing windows and views without an object space are skipped; when the flag is set,
        // object spaces with pending modifications are left untouched so unsaved edits survive.
        foreach (WinWindow window in ((WinShowViewStrategyBase)application.ShowViewStrategy).Windows)
            if (!window.IsClosing && (window.View != null) && (window.View.ObjectSpace != null))
                if (!(isOpenedViewsWithModifiedDataIgnored && (window.View.ObjectSpace.ModifiedObjects.Count > 0)))
                    window.View.ObjectSpace.Refresh();
    }

    /// <summary>
    /// Metoda smaže chybové zprávy validace na pohledu.
    /// </summary>
    public static void ClearValidationResult(this View view)
    {
        // Null view or null message collection is a no-op.
        if ((view != null) && (view.ErrorMessages != null))
            view.ErrorMessages.Clear();
    }

    /// <summary>
    /// Is returned tag for WinForm that can be placed inside the view.
    /// </summary>
    public static IWinViewTag GetWinViewTag(this View view)
    {
        return ViewTagManager.GetTag<IWinViewTag>(view);
    }
}
