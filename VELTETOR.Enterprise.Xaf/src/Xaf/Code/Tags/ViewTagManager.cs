/*
 * Attaches an IViewTag to a view's Tag on first request and, for ViewTag instances, disposes and
 * detaches it when the view is disposed. Tags come from a factory that defaults lazily to
 * DefaultViewTagFactory and can be replaced; a replacement affects only views tagged afterwards.
 * The Get methods wrap the Find methods and throw instead of returning null.
 */
using System;
using DevExpress.ExpressApp;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Code.Tags {
    public class ViewTagManager {
        private static IViewTagFactory instance;
        public static IViewTagFactory Factory {
            get {
                if (instance == null) {
                    instance = new DefaultViewTagFactory();
                }
                return instance;
            }
        }
        public static void ChangeFactory(IViewTagFactory factory) {
            ElrivioArgumentException.ThrowIfNull(factory, "factory");
            instance = factory;
        }
        public static IViewTag FindTag(View view) {
            IViewTag viewTag = null;
            // An empty Tag gets a new tag from the factory; a Tag holding anything that is not an
            // IViewTag makes this throw rather than overwrite it.
            if (view.Tag == null) {
                viewTag = Factory.CreateTag(view);
                AddTagToView(view, viewTag);
            }
            else if (view.Tag is IViewTag tag) {
                viewTag = tag;
            }
            else {
                throw new InvalidOperationException("View '" + view.Id + "' has already tag. This tag does not implement the 'IViewTag' interface!");
            }
            return viewTag;
        }
        public static T FindTag<T>(View view) where T : IViewTag {
            T tag;
            if (view.Tag == null) {
                var newTag = Factory.CreateTag(view);
                AddTagToView(view, newTag);
            }
            // A tag just created by the factory is checked too, so a factory producing another
            // type makes this throw.
            if (view.Tag is T) {
                tag = (T)view.Tag;
            }
            else {
                throw new InvalidOperationException($"View '{view.Id}' has already tag. This tag is not '{typeof(T)}' type!");
            }
            return tag;
        }
        public static IViewTag GetTag(View view) {
            IViewTag tag = FindTag(view);
            if (tag == null) {
                throw new InvalidOperationException("ViewTag was not found in the view (" + view.Id + ")!");
            }
            return tag;
        }
        public static T GetTag<T>(View view) where T : IViewTag {
            T tag = FindTag<T>(view);
            if (tag == null) {
                throw new InvalidOperationException($"Tag '{typeof(T).Name}' was not found in the view ({view.Id})!");
            }
            return tag;
        }
        private static void AddTagToView(View view, IViewTag tag) {
            // Subscribing happens only when a tag is attached, and both Find methods attach only
            // to an empty Tag.
            view.Disposing += View_Disposing;
            view.Tag = tag;
        }
        private static void View_Disposing(object? sender, System.ComponentModel.CancelEventArgs e) {
            // A cancelled disposal leaves tag and handler in place so a later disposal still
            // cleans up; only ViewTag instances are disposed and cleared, other tags remain.
            if (!e.Cancel) {
                var view = (View)sender;
                if (view.Tag is ViewTag viewTag) {
                    viewTag.Dispose();
                    view.Tag = null;
                }
                view.Disposing -= View_Disposing;
            }
        }
    }
}
