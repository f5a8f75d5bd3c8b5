// Stands in for the control side of DevExpress.ExpressApp's views (View.Control made by CreateControls; a list view's
// control is its list editor's, over the collection source's list), written from this project's callers (the
// WinForms templates place View.Control in their view site).
using System;
using System.Linq;

namespace DevExpress.ExpressApp
{
    public abstract partial class View
    {
        /// <summary>The control that shows the view; null until CreateControls.</summary>
        public object Control { get; private set; }

        public bool IsControlCreated => Control != null;

        /// <summary>Makes the view's control (once).</summary>
        public object CreateControls()
        {
            if (Control == null)
            {
                Control = CreateControlsCore();
                ControlsCreated?.Invoke(this, System.EventArgs.Empty);
            }

            return Control;
        }

        /// <summary>Makes the view's control anew (a list that shows or drops the detail view beside it).</summary>
        internal void RecreateControls()
        {
            Control = null;
            CreateControls();
        }

        /// <summary>Raised when CreateControls has made the view's control.</summary>
        public event System.EventHandler ControlsCreated;

        protected virtual object CreateControlsCore() => null;

        /// <summary>The shortcut that reopens the view (its id and, for a detail view, its object's key), as handlers customize it.</summary>
        public ViewShortcut CreateShortcut()
        {
            var shortcut = new ViewShortcut(Id, !(this is DetailView) || CurrentObject == null ? null : ObjectSpace?.GetKeyValueAsString(CurrentObject));
            CustomizeViewShortcut?.Invoke(this, new CustomizeViewShortcutArgs(shortcut));
            return shortcut;
        }

        /// <summary>Raised by CreateShortcut so handlers can add their values to the shortcut.</summary>
        public event System.EventHandler<CustomizeViewShortcutArgs> CustomizeViewShortcut;
    }

    public class CustomizeViewShortcutArgs : System.EventArgs
    {
        public CustomizeViewShortcutArgs(ViewShortcut viewShortcut)
        {
            ViewShortcut = viewShortcut;
        }

        public ViewShortcut ViewShortcut { get; }
    }

    public partial class ListView
    {
        /// <summary>The list editor's control, showing the collection source's objects.</summary>
        protected override object CreateControlsCore()
        {
            Editor ??= CreateEditor();
            if (Editor == null)
            {
                return null;
            }

            Editor.SetDataSource(CollectionSource?.List);
            return EditView == null || LayoutManager == null ? Editor.CreateControls() : LayoutManager.LayoutControls(Model?.SplitLayout, Editor.CreateControls(), EditView.CreateControls());
        }
    }

    public partial class ListView
    {
        /// <summary>The list editor of the model (its editor type, else the default editor registered for the list's type)
        /// from the application of the view's frame; it gets the collection source and the application, and the view
        /// follows its focused object.</summary>
        internal Editors.ListEditor CreateEditor() => CreateEditor(Frame?.Application);

        /// <summary>The current object, focused in the list editor too (as the user would focus its row).</summary>
        public override object CurrentObject
        {
            get => base.CurrentObject;
            set
            {
                base.CurrentObject = value;
                if (Editor != null && !ReferenceEquals(Editor.FocusedObject, value)) Editor.FocusedObject = value;
            }
        }

        /// <summary>The view with its list editor made by the application that creates it (as XAF makes it with the view).</summary>
        internal ListView WithEditor(XafApplication application)
        {
            Editor ??= CreateEditor(application);
            return this;
        }

        private Editors.ListEditor CreateEditor(XafApplication application)
        {
            var type = (Model as Model.IModelListViewOptions)?.EditorType ?? application?.EditorDescriptorsFactory.FindListEditorType(ObjectTypeInfo?.Type ?? typeof(object));
            if (type == null || Model == null)
            {
                return null;
            }

            var editor = (Editors.ListEditor)System.Activator.CreateInstance(type, Model);
            (editor as Editors.IComplexListEditor)?.Setup(CollectionSource, application);
            // an editor that keeps no focused object of its own focuses its single selected object
            editor.FocusedObjectChanged += (sender, e) => CurrentObject = editor.FocusedObject ?? (editor.GetSelectedObjects() is { Count: 1 } selected ? selected[0] : null);
            editor.SelectionChanged += (sender, e) => OnSelectionChanged();
            return editor;
        }
    }

    public partial class DetailView
    {
        /// <summary>Makes the view's items from its model: a property editor per member item, of the item's editor type,
        /// else of the editor the application registered for the member's editor alias or type (collections a nested list);
        /// complex items get the view's object space and the application.</summary>
        internal DetailView CreateItems(XafApplication application)
        {
            foreach (var model in Model?.Items?.OfType<Model.IModelPropertyEditor>() ?? Enumerable.Empty<Model.IModelPropertyEditor>())
            {
                var member = model.ModelMember?.MemberInfo ?? ObjectTypeInfo?.FindMember(model.PropertyName);
                var type = model.PropertyEditorType ?? (member == null ? null : member.IsList ? typeof(Editors.ListPropertyEditor) : FindPropertyEditorType(application, member));
                if (type == null || ObjectTypeInfo == null)
                    continue;
                var item = (Editors.ViewItem)Activator.CreateInstance(type, ObjectTypeInfo.Type, model);
                (item as Editors.IComplexViewItem)?.Setup(ObjectSpace, application);
                AddItem(item);
            }

            // the other items: of the view item type registered for their model's interface
            foreach (var model in Model?.Items?.Where(i => !(i is Model.IModelPropertyEditor)) ?? Enumerable.Empty<Model.IModelViewItem>())
            {
                var type = application?.EditorDescriptorsFactory?.ViewItems.FirstOrDefault(r => r.Key.IsInstanceOfType(model)).Value;
                if (type != null)
                    AddItem((Editors.ViewItem)Activator.CreateInstance(type, model, ObjectTypeInfo?.Type));
            }

            return this;
        }

        private static Type FindPropertyEditorType(XafApplication application, DC.IMemberInfo member)
        {
            var type = Nullable.GetUnderlyingType(member.MemberType) ?? member.MemberType;
            var alias = member.FindAttribute<DevExpress.Persistent.Base.EditorAliasAttribute>()?.Alias;
            var factory = application?.EditorDescriptorsFactory;
            return (alias == null ? null : factory?.FindPropertyEditorType(type, alias)) ?? factory?.FindPropertyEditorType(type);
        }

        /// <summary>The items' controls laid out by the view's layout manager.</summary>
        protected override object CreateControlsCore()
        {
            // a value hidden from detail views shows no control (a hidden collection still shows its nested list)
            foreach (var item in Items.Where(i => !(i is Editors.PropertyEditor { MemberInfo: { IsList: false } member } && member.FindAttribute<DevExpress.Persistent.Base.VisibleInDetailViewAttribute>()?.Value == false)))
                item.CreateControl();
            return LayoutManager?.LayoutControls(Model?.Layout, Items);
        }
    }

    public abstract partial class CollectionSourceBase
    {
        /// <summary>Server when the source reads its objects page by page from the data store, else Client.</summary>
        public CollectionSourceDataAccessMode DataAccessMode => IsServerMode ? CollectionSourceDataAccessMode.Server : CollectionSourceDataAccessMode.Client;
    }
}
