/*
 * Attaches Win-specific data to a detail or list view tag. For list views, the list editor wrapper
 * and a tree drag-and-drop handler are found lazily and kept. The wrapper lookup is retried until
 * the list view's controls exist, and the handler lookup waits on that same outcome.
 * WinViewTagFactory picks the constructor that matches the view kind.
 */
using System;

using DevExpress.ExpressApp;

using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Code.Tree;
using VELTETOR.Enterprise.Xaf.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.ViewManagement
{
    internal sealed class WinViewTag : ViewTag, IWinViewTag
    {
        private ITreeDragAndDropHandler treeDragAndDropHandler;

        private bool treeDragAndDropHandlerSearched;

        /// <summary>
        /// The handler is created at most once the wrapper search has concluded. Until then, each
        /// access retries because the flag copies listEditorSearched.
        /// </summary>
        public ITreeDragAndDropHandler TreeDragAndDropHandler
        {
            get
            {
                if (!this.treeDragAndDropHandlerSearched)
                {
                    if (this.ListEditorWrapper is ITreeDragAndDropHandlerProvider treeDragAndDropHandlerProvider)
                    {
                        // Only wrappers that implement ITreeDragAndDropHandlerProvider yield a
                        // handler. For any other wrapper the property stays null.
                        this.treeDragAndDropHandler = treeDragAndDropHandlerProvider.CraeteDragAndDropHandler();
                    }

                    this.treeDragAndDropHandlerSearched = this.listEditorSearched;
                }

                return this.treeDragAndDropHandler;
            }
        }

        private IListEditorWrapper listEditorWrapper;

        private bool listEditorSearched;

        public IListEditorWrapper ListEditorWrapper
        {
            get
            {
                // A list view whose controls are not yet created leaves the flag false and returns
                // null, so the next access looks again. Non-list views settle on null at once.
                if (!this.listEditorSearched)
                {
                    if (this.IsListView(out ListView lv))
                    {
                        if (lv.IsControlCreated)
                        {
                            this.listEditorWrapper = ElrivioEditorManagerWin.GetListEditorWrapper(lv);
                            this.listEditorSearched = true;
                        }
                    }
                    else
                    {
                        this.listEditorSearched = true;
                    }
                }

                return this.listEditorWrapper;
            }
        }

        public WinViewTag(ListView listView)
            : base(listView)
        {
        }

        public WinViewTag(DetailView detailView)
            : base(detailView)
        {
        }

        /// <summary>
        /// Disposes both cached objects. The wrapper flag is reset only when a wrapper existed,
        /// allowing a fresh lookup afterwards.
        /// </summary>
        public override void Dispose()
        {
            if (this.treeDragAndDropHandler != null)
            {
                this.treeDragAndDropHandler.Dispose();
                this.treeDragAndDropHandler = null;
            }

            if (this.listEditorWrapper != null)
            {
                this.listEditorWrapper.Dispose();
                this.listEditorWrapper = null;
                this.listEditorSearched = false;
            }

            base.Dispose();
        }

        /// <summary>
        /// Exposes the lazily created handler through the interface name DragAndDropHandler.
        /// </summary>
        ITreeDragAndDropHandler ITreeDragAndDropViewTag.DragAndDropHandler
        {
            get { return this.TreeDragAndDropHandler; }
        }
    }

    public class WinViewTagFactory : IViewTagFactory
    {
        public IViewTag CreateTag(View view)
        {
            WinViewTag winViewTag = null;

            if (view == null)
            {
                throw new ArgumentException(string.Format("Argument '{0}' cannot be null!", nameof(view)));
            }

            // DetailView is tested first. Views of any other kind, dashboards for example, are
            // rejected with an exception.
            if (view is DetailView detailView)
            {
                winViewTag = new WinViewTag(detailView);
            }
            else if (view is ListView listView)
            {
                winViewTag = new WinViewTag(listView);
            }
            else
            {
                throw new InvalidOperationException($"View type '{view.GetType()}' is not supported");
            }

            return winViewTag;
        }
    }
}
