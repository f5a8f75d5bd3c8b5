// Stands in for the XAF application model (DevExpress.ExpressApp.Model: the application node, its business classes
// and views), written from this project's callers. The model is plain nodes the application builds from its types
// info: a class node per visible type and a list view and a detail view node per class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.Model
{
    public interface IModelApplication : IModelNode
    {
        IModelBOModel BOModel { get; }

        IModelViews Views { get; }
    }

    /// <summary>The business classes of the model.</summary>
    public interface IModelBOModel : IModelNode, IEnumerable<IModelClass>
    {
        /// <summary>The node of the type; null for a type the model has no class for.</summary>
        IModelClass GetClass(Type type);
    }

    public interface IModelClass : IModelNode
    {
        ITypeInfo TypeInfo { get; }

        string ImageName { get; }
    }

    public interface IModelViews : IModelNode, IEnumerable<IModelView>
    {
    }

    public interface IModelView : IModelNode
    {
        string Id { get; }
    }

    public interface IModelObjectView : IModelView
    {
        IModelClass ModelClass { get; }
    }

    public interface IModelColumn : IModelNode
    {
        string PropertyName { get; }

        string Caption { get; }
    }

    public interface IModelListView : IModelObjectView
    {
        string Criteria { get; }

        string Filter { get; }

        MasterDetailMode MasterDetailMode { get; }

        CollectionSourceDataAccessMode DataAccessMode { get; }

        IEnumerable<IModelColumn> Columns { get; }
    }

    public interface IModelViewItem : IModelNode
    {
        string Id { get; }

        string Caption { get; }
    }

    public interface IModelDetailView : IModelObjectView
    {
        IEnumerable<IModelViewItem> Items { get; }
    }

    /// <summary>Builds the model of the types info's visible types.</summary>
    internal static class ModelBuilder
    {
        public static IModelApplication Build(ITypesInfo typesInfo)
        {
            var classes = typesInfo.PersistentTypes
                .Where(t => t.Type != null && t.IsVisible && !t.IsInterface && (t.IsPersistent || t.IsDomainComponent))
                .Select(t => new ModelClass(t))
                .ToList();
            var views = new List<IModelView>();
            foreach (var modelClass in classes)
            {
                views.Add(new ModelListView(modelClass));
                views.Add(new ModelDetailView(modelClass));
            }

            return new ModelApplication(new ModelBOModel(classes), new ModelViews(views));
        }

        /// <summary>The caption of a member: its name with spaces before the inner capitals.</summary>
        public static string Caption(string name) =>
            string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) ? " " + c : c.ToString()));

        private sealed class ModelApplication : IModelApplication
        {
            public ModelApplication(IModelBOModel boModel, IModelViews views)
            {
                BOModel = boModel;
                Views = views;
            }

            public IModelBOModel BOModel { get; }

            public IModelViews Views { get; }
        }

        private sealed class ModelBOModel : IModelBOModel
        {
            private readonly Dictionary<Type, IModelClass> classes;

            public ModelBOModel(IEnumerable<ModelClass> classes)
            {
                this.classes = classes.ToDictionary(c => c.TypeInfo.Type, c => (IModelClass)c);
            }

            public IModelClass GetClass(Type type) => type != null && classes.TryGetValue(type, out var result) ? result : null;

            public IEnumerator<IModelClass> GetEnumerator() => classes.Values.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>A class node; the appearance rules are the <see cref="AppearanceAttribute"/>s of the class.</summary>
        private sealed class ModelClass : IModelClass, IModelConditionalAppearance
        {
            public ModelClass(ITypeInfo typeInfo)
            {
                TypeInfo = typeInfo;
                ImageName = typeInfo.FindAttribute<ImageNameAttribute>()?.ImageName;
                AppearanceRules = typeInfo.Type.GetCustomAttributes(typeof(AppearanceAttribute), true)
                    .Cast<AppearanceAttribute>()
                    .Select(a => (IModelAppearanceRule)new ModelAppearanceRule(a, typeInfo.Type))
                    .ToList();
            }

            public ITypeInfo TypeInfo { get; }

            public string ImageName { get; }

            public IEnumerable<IModelAppearanceRule> AppearanceRules { get; }
        }

        private sealed class ModelAppearanceRule : IModelAppearanceRule
        {
            public ModelAppearanceRule(AppearanceAttribute attribute, Type declaringType)
            {
                TargetItems = attribute.TargetItems;
                Criteria = attribute.Criteria;
                // An attribute on a method makes the method the rule's condition.
                Method = declaringType.GetMethods().FirstOrDefault(m => m.GetCustomAttributes(typeof(AppearanceAttribute), true)
                    .Cast<AppearanceAttribute>().Any(a => a.Id == attribute.Id))?.Name;
            }

            public string TargetItems { get; }

            public string Criteria { get; }

            public string Method { get; }
        }

        private sealed class ModelViews : IModelViews
        {
            private readonly List<IModelView> views;

            public ModelViews(List<IModelView> views)
            {
                this.views = views;
            }

            public IEnumerator<IModelView> GetEnumerator() => views.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private sealed class ModelColumn : IModelColumn, IModelViewItem
        {
            public ModelColumn(IMemberInfo member)
            {
                PropertyName = member.Name;
                Caption = ModelBuilder.Caption(member.Name);
            }

            public string PropertyName { get; }

            public string Id => PropertyName;

            public string Caption { get; }
        }

        private sealed class ModelListView : IModelListView
        {
            public ModelListView(ModelClass modelClass)
            {
                ModelClass = modelClass;
                Id = modelClass.TypeInfo.Name + "_ListView";
                Columns = Members(modelClass.TypeInfo).Select(m => (IModelColumn)new ModelColumn(m)).ToList();
            }

            public string Id { get; }

            public IModelClass ModelClass { get; }

            public string Criteria => null;

            public string Filter => null;

            public MasterDetailMode MasterDetailMode => MasterDetailMode.ListViewOnly;

            public CollectionSourceDataAccessMode DataAccessMode => CollectionSourceDataAccessMode.Client;

            public IEnumerable<IModelColumn> Columns { get; }
        }

        private sealed class ModelDetailView : IModelDetailView
        {
            public ModelDetailView(ModelClass modelClass)
            {
                ModelClass = modelClass;
                Id = modelClass.TypeInfo.Name + "_DetailView";
                Items = Members(modelClass.TypeInfo).Select(m => (IModelViewItem)new ModelColumn(m)).ToList();
            }

            public string Id { get; }

            public IModelClass ModelClass { get; }

            public IEnumerable<IModelViewItem> Items { get; }
        }

        private static IEnumerable<IMemberInfo> Members(ITypeInfo typeInfo) => typeInfo.Members.Where(m => m.IsVisible && m.IsPublic);
    }
}
