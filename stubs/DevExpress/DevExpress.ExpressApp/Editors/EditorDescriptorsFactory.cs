// Stands in for DevExpress.ExpressApp.Editors' editor descriptors (EditorDescriptorsFactory, EditorDescriptor and its
// registration parameters), written from this project's callers: a module registers list and property editors (and the
// aliases that name them) for element or member types, and may drop descriptors another module added.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.ExpressApp.Editors
{
    /// <summary>What a descriptor registers: an alias for a type, and whether it is that type's default.</summary>
    public class EditorTypeRegistrationParameters
    {
        public EditorTypeRegistrationParameters(string alias, Type elementType, bool isDefaultAlias)
        {
            Alias = alias;
            ElementType = elementType;
            IsDefaultAlias = isDefaultAlias;
        }

        public string Alias { get; }
        public Type ElementType { get; }
        public bool IsDefaultAlias { get; }
    }

    /// <summary>An alias (no editor type) or an editor registered under an alias.</summary>
    public class EditorDescriptor
    {
        public EditorDescriptor(EditorTypeRegistrationParameters registrationParams, Type editorType, bool isListEditor)
        {
            RegistrationParams = registrationParams;
            EditorType = editorType;
            IsListEditor = isListEditor;
        }

        public EditorTypeRegistrationParameters RegistrationParams { get; }
        public Type EditorType { get; }
        public bool IsListEditor { get; }
    }

    /// <summary>The registered editors; the last default registration for a type wins.</summary>
    public class EditorDescriptorsFactory
    {
        public List<EditorDescriptor> List { get; } = new List<EditorDescriptor>();

        public void RegisterListEditorAlias(string alias, Type elementType, bool isDefaultAlias) =>
            List.Add(new EditorDescriptor(new EditorTypeRegistrationParameters(alias, elementType, isDefaultAlias), null, true));

        public void RegisterListEditor(string alias, Type elementType, Type editorType, bool isDefaultEditor) =>
            List.Add(new EditorDescriptor(new EditorTypeRegistrationParameters(alias, elementType, isDefaultEditor), editorType, true));

        public void RegisterPropertyEditorAlias(string alias, Type propertyType, bool isDefaultAlias) =>
            List.Add(new EditorDescriptor(new EditorTypeRegistrationParameters(alias, propertyType, isDefaultAlias), null, false));

        public void RegisterPropertyEditor(string alias, Type propertyType, Type editorType, bool isDefaultEditor) =>
            List.Add(new EditorDescriptor(new EditorTypeRegistrationParameters(alias, propertyType, isDefaultEditor), editorType, false));

        /// <summary>The editor registered for the alias, or the default list editor of the nearest registered base of <paramref name="elementType"/>.</summary>
        public Type FindListEditorType(Type elementType, string alias = null) => Find(true, elementType, alias);

        public Type FindPropertyEditorType(Type propertyType, string alias = null) => Find(false, propertyType, alias);

        /// <summary>The view item types registered for model item interfaces (other than property editors).</summary>
        public Dictionary<Type, Type> ViewItems { get; } = new Dictionary<Type, Type>();

        public void RegisterViewItem(Type modelType, Type viewItemType) => ViewItems[modelType] = viewItemType;

        private Type Find(bool list, Type type, string alias)
        {
            var editors = List.Where(d => d.IsListEditor == list && d.EditorType != null && d.RegistrationParams != null).Reverse().ToList();
            if (!string.IsNullOrEmpty(alias))
                return editors.FirstOrDefault(d => d.RegistrationParams.Alias == alias)?.EditorType;
            for (var t = type; t != null; t = t.BaseType)
            {
                var match = editors.FirstOrDefault(d => d.RegistrationParams.IsDefaultAlias && d.RegistrationParams.ElementType == t);
                if (match != null)
                    return match.EditorType;
            }
            return editors.FirstOrDefault(d => d.RegistrationParams.IsDefaultAlias && d.RegistrationParams.ElementType.IsAssignableFrom(type ?? typeof(object)))?.EditorType;
        }
    }
}
