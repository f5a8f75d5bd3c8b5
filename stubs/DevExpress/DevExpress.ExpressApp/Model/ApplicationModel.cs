// Stands in for the XAF application model (DevExpress.ExpressApp.Model: the application node, its business classes
// and views), written from this project's callers. The model is plain nodes the application builds from its types
// info: a class node per visible type and a list view and a detail view node per class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.Persistent.Base;

namespace DevExpress.ExpressApp.Model
{
    public interface IModelApplication : IModelNode
    {
        IModelBOModel BOModel { get; }

        IModelViews Views { get; }

        IModelOptions Options { get; }

        IModelActionDesign ActionDesign { get; }

        IModelLocalization Localization { get; }

        string Title { get; set; }
    }

    public interface IModelOptions : IModelNode
    {
    }

    /// <summary>The business classes of the model.</summary>
    public interface IModelBOModel : IModelNode, IModelList<IModelClass>
    {
        /// <summary>The node of the type; null for a type the model has no class for.</summary>
        IModelClass GetClass(Type type);
    }

    public interface IModelClass : IModelNode
    {
        string Name { get; }

        string Caption { get; set; }

        ITypeInfo TypeInfo { get; }

        string ImageName { get; set; }

        IModelBOModelClassMembers OwnMembers { get; }

        string ObjectCaptionFormat { get; set; }

        IModelListView DefaultListView { get; set; }

        IModelDetailView DefaultDetailView { get; set; }

        IModelListView DefaultLookupListView { get; set; }

        IModelMember FindMember(string name);

        /// <summary>The node of the class's nearest base class in the model; null when none is there.</summary>
        IModelClass BaseClass { get; }
    }

    public interface IModelMember : IModelNode, IModelMemberFormat
    {
        string Name { get; }

        string Caption { get; set; }

        IMemberInfo MemberInfo { get; }

        IModelClass ModelClass { get; }

        string ToolTip { get; set; }

        string CaptionForTrue { get; set; }

        string CaptionForFalse { get; set; }

        string ImageForTrue { get; set; }

        string ImageForFalse { get; set; }

        string PredefinedValues { get; set; }

        /// <summary>The member's type (set from its member info).</summary>
        Type Type { get; set; }

        /// <summary>Whether an edited value is posted to the object at once.</summary>
        bool ImmediatePostData { get; set; }
    }

    public interface IModelBOModelClassMembers : IModelNode, IModelList<IModelMember>
    {
    }

    public interface IModelViews : IModelNode, IModelList<IModelView>
    {
    }

    public interface IModelView : IModelNode
    {
        string Id { get; set; }

        string ImageName { get; set; }

        string Caption { get; set; }

        bool AllowEdit { get; set; }

        bool AllowNew { get; set; }

        bool AllowDelete { get; set; }

        /// <summary>The node as an object view; null for other views.</summary>
        IModelObjectView AsObjectView { get; }
    }

    public interface IModelObjectView : IModelView
    {
        IModelClass ModelClass { get; set; }
    }

    public interface IModelColumn : IModelNode, IModelColumnOptions, IModelMemberViewItem
    {
        string Id { get; set; }

        string PropertyName { get; set; }

        string Caption { get; set; }

        IModelMember ModelMember { get; set; }

        int Width { get; set; }

        int SortIndex { get; set; }

        int? Index { get; set; }

        /// <summary>The column's position among the grouped columns; -1 when not grouped.</summary>
        int GroupIndex { get; set; }

        DevExpress.Data.ColumnSortOrder SortOrder { get; set; }

        /// <summary>The column's own format and editor (a column is a member view item too).</summary>
        new string DisplayFormat { get; set; }

        new Type PropertyEditorType { get; set; }
    }

    public interface IModelColumns : IModelNode, IModelList<IModelColumn>
    {
    }

    public interface IModelListView : IModelObjectView, IModelListViewOptions
    {
        string Criteria { get; set; }

        string Filter { get; set; }

        MasterDetailMode MasterDetailMode { get; set; }

        CollectionSourceDataAccessMode DataAccessMode { get; set; }

        IModelColumns Columns { get; }

        IModelDetailView DetailView { get; set; }

        IModelListViewSplitLayout SplitLayout { get; }

        bool AutoExpandAllGroups { get; set; }

        bool IsFooterVisible { get; set; }

        bool AllowLink { get; set; }

        bool AllowUnlink { get; set; }

        /// <summary>The sort properties of the view's collection.</summary>
        IModelSortProperties Sorting { get; }
    }

    /// <summary>A property the objects of a list view are sorted by.</summary>
    public interface IModelSortProperty : IModelNode
    {
        string PropertyName { get; set; }
    }

    public interface IModelSortProperties : IModelNode, IModelList<IModelSortProperty>
    {
    }

    public interface IModelViewItem : IModelNode, IModelLayoutElement
    {
        string Id { get; set; }

        string Caption { get; set; }
    }

    public interface IModelViewItems : IModelNode, IModelList<IModelViewItem>
    {
    }

    public interface IModelCompositeView : IModelObjectView
    {
        IModelViewItems Items { get; }

        IModelViewLayout Layout { get; }
    }

    public interface IModelDetailView : IModelCompositeView
    {
        /// <summary>Whether the layout is kept as it is (not generated again).</summary>
        bool FreezeLayout { get; set; }

        /// <summary>The format of the view's caption from its object's members, e.g. "{0:Name}".</summary>
        string ObjectCaptionFormat { get; set; }
    }

    /// <summary>The base classes of the nodes whose interfaces have methods.</summary>
    public class ModelBOModelNode : ModelNodeList<IModelClass>
    {
        public IModelClass GetClass(Type type) => type == null ? null : this.FirstOrDefault(c => c.TypeInfo?.Type == type);

        private IModelClass FirstOrDefault(Func<IModelClass, bool> predicate) => ((IEnumerable<IModelClass>)this).FirstOrDefault(predicate);
    }

    /// <summary>A property editor's node: its choices of views are the application's views.</summary>
    public class ModelPropertyEditorNode : ModelNode
    {
        public IModelViews Views => Application?.Views;
    }

    /// <summary>The root of the navigation items: all its items at any depth.</summary>
    public class ModelRootNavigationItemsNode : ModelNode
    {
        public IEnumerable<DevExpress.ExpressApp.SystemModule.IModelNavigationItem> AllItems => All(((DevExpress.ExpressApp.SystemModule.IModelRootNavigationItems)(object)this).Items);

        private static IEnumerable<DevExpress.ExpressApp.SystemModule.IModelNavigationItem> All(DevExpress.ExpressApp.SystemModule.IModelNavigationItems items) =>
            items == null ? Enumerable.Empty<DevExpress.ExpressApp.SystemModule.IModelNavigationItem>() : items.SelectMany(i => new DevExpress.ExpressApp.SystemModule.IModelNavigationItem[] { i }.Concat(All(i.Items)));
    }

    /// <summary>An action link's node: its action is the action design's action of its id.</summary>
    public class ModelActionLinkNode : ModelNode
    {
        public string ActionId => Id;

        public IModelAction Action
        {
            get => GetValue<IModelAction>("Action") ?? Application?.ActionDesign?.Actions?[ActionId];
            set => SetValue("Action", value);
        }
    }

    public class ModelClassNode : ModelNode
    {
        /// <summary>The member of the name; of a dotted path, the last member's, found in the class of the member before it.</summary>
        public IModelMember FindMember(string name) =>
            GetNodes<IModelBOModelClassMembers>().SelectMany(m => m).FirstOrDefault(m => m.Name == name) ??
            (name.IndexOf('.') is var dot && dot > 0 && FindMember(name.Substring(0, dot))?.MemberInfo?.MemberTypeInfo is { } typeInfo
                ? Application.BOModel.GetClass(typeInfo.Type)?.FindMember(name.Substring(dot + 1)) : null);
    }

    /// <summary>Builds the model of the types info's visible types.</summary>
    internal static class ModelBuilder
    {
        public static IModelApplication Build(ITypesInfo typesInfo, ModelInterfaceExtenders extenders = null, ModelNodesGeneratorUpdaters updaters = null)
        {
            updaters ??= new ModelNodesGeneratorUpdaters();
            ModelNodeFactory.NodeBaseTypes[typeof(IModelApplication)] = typeof(ModelApplicationBase);
            ModelNodeFactory.NodeBaseTypes[typeof(IModelBOModel)] = typeof(ModelBOModelNode);
            ModelNodeFactory.NodeBaseTypes[typeof(IModelClass)] = typeof(ModelClassNode);
            ModelNodeFactory.NodeBaseTypes[typeof(DevExpress.ExpressApp.SystemModule.IModelRootNavigationItems)] = typeof(ModelRootNavigationItemsNode);
            ModelNodeFactory.NodeBaseTypes[typeof(IModelPropertyEditor)] = typeof(ModelPropertyEditorNode);
            ModelNodeFactory.NodeBaseTypes[typeof(DevExpress.ExpressApp.SystemModule.IModelActionLink)] = typeof(ModelActionLinkNode);
            extenders ??= new ModelInterfaceExtenders();
            extenders.Add<IModelClass, IModelConditionalAppearance>();
            ModelNodeFactory.Extenders = extenders;
            var application = ModelNodeFactory.Create<IModelApplication>();
            // The business classes: the persistent ones and the domain components the modules exported.
            var types = ((typesInfo as TypesInfo)?.KnownTypeInfos() ?? typesInfo.PersistentTypes)
                .Where(t => t.Type != null && t.IsVisible && !t.IsInterface && (t.IsPersistent || t.IsDomainComponent))
                .ToList();
            foreach (var typeInfo in types)
            {
                var modelClass = application.BOModel.AddNode<IModelClass>(typeInfo.FullName);
                modelClass.SetValue("Name", typeInfo.FullName);
                modelClass.SetValue("TypeInfo", typeInfo);
                modelClass.Caption = Caption(typeInfo.Name);
                modelClass.ImageName = typeInfo.FindAttribute<ImageNameAttribute>()?.ImageName;
                foreach (var member in Members(typeInfo))
                {
                    var modelMember = modelClass.OwnMembers.AddNode<IModelMember>(member.Name);
                    modelMember.SetValue("Name", member.Name);
                    modelMember.SetValue("MemberInfo", member);
                    modelMember.SetValue("ModelClass", modelClass);
                    modelMember.Type = member.MemberType;
                    modelMember.Caption = Caption(member.Name);
                }

                foreach (var attribute in typeInfo.Type.GetCustomAttributes(typeof(AppearanceAttribute), true).Cast<AppearanceAttribute>())
                {
                    var rule = ((IModelConditionalAppearance)modelClass).AppearanceRules.AddNode<IModelAppearanceRule>(attribute.Id);
                    rule.TargetItems = attribute.TargetItems;
                    rule.Criteria = attribute.Criteria;
                    // An attribute on a method makes the method the rule's condition.
                    rule.Method = typeInfo.Type.GetMethods().FirstOrDefault(m => m.GetCustomAttributes(typeof(AppearanceAttribute), true)
                        .Cast<AppearanceAttribute>().Any(a => a.Id == attribute.Id))?.Name;
                }
            }

            foreach (var modelClass in application.BOModel)
            {
                for (var baseInfo = modelClass.TypeInfo?.Base; baseInfo != null; baseInfo = baseInfo.Base)
                {
                    if (application.BOModel[baseInfo.FullName] is IModelClass baseClass)
                    {
                        ((ModelNode)modelClass).SetValue<IModelClass>("BaseClass", baseClass);
                        break;
                    }
                }
            }

            foreach (var modelClass in application.BOModel)
            {
                updaters.Update<NodeGenerators.ModelBOModelMemberNodesGenerator>((ModelNode)modelClass.OwnMembers);
            }

            foreach (var modelClass in application.BOModel)
            {
                var detailView = application.Views.AddNode<IModelDetailView>(modelClass.TypeInfo.Name + "_DetailView");
                detailView.ModelClass = modelClass;
                detailView.Caption = modelClass.Caption;
                var listView = application.Views.AddNode<IModelListView>(modelClass.TypeInfo.Name + "_ListView");
                listView.ModelClass = modelClass;
                listView.Caption = modelClass.Caption;
                listView.DetailView = detailView;
                detailView.SetValue<IModelObjectView>("AsObjectView", detailView);
                listView.SetValue<IModelObjectView>("AsObjectView", listView);
                modelClass.DefaultDetailView = detailView;
                modelClass.DefaultListView = listView;
                // the list the lookup editors of the class's references drop down: the list view's columns
                var lookupListView = application.Views.AddNode<IModelListView>(modelClass.TypeInfo.Name + "_LookupListView");
                lookupListView.ModelClass = modelClass;
                lookupListView.Caption = modelClass.Caption;
                lookupListView.DetailView = detailView;
                lookupListView.SetValue<IModelObjectView>("AsObjectView", lookupListView);
                modelClass.DefaultLookupListView = lookupListView;
                foreach (var view in new IModelView[] { detailView, listView, lookupListView })
                {
                    view.AllowEdit = view.AllowNew = view.AllowDelete = true;
                }

                listView.MasterDetailMode = lookupListView.MasterDetailMode = MasterDetailMode.ListViewOnly;
                var columnIndex = 0;
                foreach (var member in modelClass.OwnMembers)
                {
                    var column = listView.Columns.AddNode<IModelColumn>(member.Name);
                    // a collection member's column stays hidden (its detail view shows it as a nested list)
                    column.Index = member.MemberInfo?.IsList == true ? -1 : columnIndex++;
                    column.SortIndex = -1;
                    column.GroupIndex = -1;
                    column.PropertyName = member.Name;
                    column.Caption = member.Caption;
                    column.ModelMember = member;
                    var lookupColumn = lookupListView.Columns.AddNode<IModelColumn>(member.Name);
                    lookupColumn.Index = column.Index;
                    lookupColumn.SortIndex = lookupColumn.GroupIndex = -1;
                    lookupColumn.PropertyName = member.Name;
                    lookupColumn.Caption = member.Caption;
                    lookupColumn.ModelMember = member;
                    var item = detailView.Items.AddNode<IModelPropertyEditor>(member.Name);
                    item.Caption = member.Caption;
                    item.PropertyName = member.Name;
                    item.ModelMember = member;
                }

                updaters.Update<NodeGenerators.ModelListViewColumnsNodesGenerator>((ModelNode)listView.Columns);
                updaters.Update<NodeGenerators.ModelListViewColumnsNodesGenerator>((ModelNode)lookupListView.Columns);
                updaters.Update<NodeGenerators.ModelDetailViewItemsNodesGenerator>((ModelNode)detailView.Items);
            }

            // the classes' updaters after the views are made: they may point a class at other views (XAF makes the views when first read)
            updaters.Update<NodeGenerators.ModelBOModelClassNodesGenerator>((ModelNode)application.BOModel);
            updaters.Update<NodeGenerators.ModelViewsNodesGenerator>((ModelNode)application.Views);
            ((ModelNode)application).MarkGenerated();
            return application;
        }

        /// <summary>The caption of a member: its name with spaces before the inner capitals.</summary>
        public static string Caption(string name) =>
            string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) ? " " + c : c.ToString()));

        private static IEnumerable<IMemberInfo> Members(ITypeInfo typeInfo) => typeInfo.Members.Where(m => m.IsVisible && m.IsPublic);
    }
}
