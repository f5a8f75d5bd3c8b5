namespace VELTETOR.Enterprise.Xaf.Win.Editors;

using System.Collections.Generic ;
using DevExpress.ExpressApp ;
using Utils ;

/// <summary>
/// A static factory, responsible for creation of a <seealso cref="IListEditorWrapper"/> wrapper for <seealso cref="GridListEditor"/> control.
/// </summary>
public static class ElrivioEditorManagerWin

{

	/// <summary>
	/// The method clears all associated handlers
	/// </summary>
	public static void ClearEditorHandlers ( ) { EditorHandlers.Clear ( ) ; }

	/// <summary>
	/// Register a custom editor handler
	/// </summary>
	/// <param name="editorHandler">The editor handler instance.</param>
	/// <exception cref="ElrivioArgumentException">The 'editorHandler' is null.</exception>
	public static void RegisterEditorHandler(IElrivioEditorHandlerWin editorHandler)

	{

		// Null is rejected. Adding a handler twice leaves the set unchanged.
		ElrivioArgumentException.ThrowIfNull(editorHandler, nameof(editorHandler)) ;

		// Add(editorHandler) returns false if duplicated, so no need for explicit contains check
		EditorHandlers.Add(editorHandler) ;

	}

	/// <summary>
	/// Extension, to simplify the <seealso cref="IListEditorWrapper"/> instance creation
	/// </summary>
	/// <param name="listView">The list view the editor is associated with.</param>
	/// <returns>A new instance of the <seealso cref="IListEditorWrapper"/> if the editor is supported; Otherwise, <strong>null</strong>.</returns>
	public static IListEditorWrapper? GetListEditorWrapper(this ListView listView)

	{

		// The first handler that returns a wrapper wins. The order of a hash set is not defined,
		// so two handlers claiming one view give no fixed winner.
		foreach(IElrivioEditorHandlerWin editorHandler in EditorHandlers) { if(editorHandler.GetListEditorWrapper(listView) is { } listEditorWrapper) return(listEditorWrapper) ; }

		// Null is returned both when no handler is registered and when none supports the view.
		return(null) ;

	}

	/// <summary>
	/// A list of custom editor handlers
	/// </summary>
	private static HashSet<IElrivioEditorHandlerWin> EditorHandlers { get ; } = new (5) ;

}
