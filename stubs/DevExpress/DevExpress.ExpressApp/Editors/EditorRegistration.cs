// Stands in for DevExpress.ExpressApp.Editors' editor registration (PropertyEditorAttribute, ListEditorAttribute) and
// IComplexViewItem, written from this project's callers (the WinForms property and list editors): an editor class
// says which member or element type it edits, under which alias, and whether it is the default editor of that type.
using System;

namespace DevExpress.ExpressApp.Editors
{
    /// <summary>Registers a property editor for the members of a type.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(Type propertyType, bool isDefaultEditor)
            : this(propertyType, null, isDefaultEditor)
        {
        }

        public PropertyEditorAttribute(Type propertyType, string alias, bool isDefaultEditor)
        {
            PropertyType = propertyType;
            Alias = alias;
            IsDefaultEditor = isDefaultEditor;
        }

        public Type PropertyType { get; }

        /// <summary>The name a member's model chooses the editor by; null for none.</summary>
        public string Alias { get; }

        public bool IsDefaultEditor { get; }
    }

    /// <summary>Registers a list editor for the lists of a type.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ListEditorAttribute : Attribute
    {
        public ListEditorAttribute(Type listElementType, bool isDefault)
        {
            ListElementType = listElementType;
            IsDefault = isDefault;
        }

        public Type ListElementType { get; }

        public bool IsDefault { get; }
    }

    /// <summary>A view item that needs the object space and the application before its control is made.</summary>
    public interface IComplexViewItem
    {
        void Setup(IObjectSpace objectSpace, XafApplication application);
    }
}
