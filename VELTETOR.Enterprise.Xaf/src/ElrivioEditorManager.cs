/*
 * Keeps a static registry of editor handlers and asks them, in the set's enumeration order, which
 * known list editor type a ListView uses; the first non-null answer wins. Handlers must be
 * registered before the lookup, and clearing removes them for every caller.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Utils;
using System.Collections.Generic;

namespace VELTETOR.Enterprise
{
    public static class ElrivioEditorManager
    {
        private static HashSet<IElrivioEditorHandler> EditorHandlers { get; } = new HashSet<IElrivioEditorHandler>(5);

        public static void ClearEditorHandlers()
        {
            EditorHandlers.Clear();
        }

        public static void RegisterEditorHandler(IElrivioEditorHandler editorHandler)
        {
            ElrivioArgumentException.ThrowIfNull(editorHandler, nameof(editorHandler));
            // A handler already in the set by equality is not added a second time.
            EditorHandlers.Add(editorHandler);
        }

        public static KnownListEditorType? GetKnownListEditorType(this ListView listView)
        {
            foreach (var handler in EditorHandlers)
            {
                var type = handler.GetListEditorType(listView);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
