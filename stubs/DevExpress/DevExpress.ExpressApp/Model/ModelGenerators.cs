// Stands in for the XAF model's generators and their updaters (DevExpress.ExpressApp.Model.Core and
// .Model.NodeGenerators), the model's attributes and the application node with its aspects (languages), written from this
// project's callers. The model builder runs the modules' updaters of a generator on the nodes that generator made.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.ExpressApp.Model.Core
{
    /// <summary>Changes the nodes a generator made.</summary>
    public interface IModelNodesGeneratorUpdater
    {
        Type GeneratorType { get; }

        void UpdateNode(ModelNode node);
    }

    public abstract class ModelNodesGeneratorUpdater<TGenerator> : IModelNodesGeneratorUpdater where TGenerator : ModelNodesGeneratorBase
    {
        public Type GeneratorType => typeof(TGenerator);

        public abstract void UpdateNode(ModelNode node);
    }

    /// <summary>The updaters the modules add (ModuleBase.AddGeneratorUpdaters).</summary>
    public class ModelNodesGeneratorUpdaters
    {
        private readonly List<IModelNodesGeneratorUpdater> updaters = new List<IModelNodesGeneratorUpdater>();

        public void Add(IModelNodesGeneratorUpdater updater) => updaters.Add(updater);

        /// <summary>Runs the updaters of the generator on the node.</summary>
        public void Update<TGenerator>(ModelNode node) where TGenerator : ModelNodesGeneratorBase
        {
            foreach (var updater in updaters.Where(u => typeof(TGenerator).IsAssignableFrom(u.GeneratorType)))
            {
                updater.UpdateNode(node);
            }
        }
    }

    /// <summary>Makes the nodes of a part of the model.</summary>
    public abstract class ModelNodesGeneratorBase
    {
    }

    /// <summary>The application node: the model's aspects (languages; "" is the default) and the current one.</summary>
    public class ModelApplicationBase : ModelNode
    {
        private readonly List<string> aspects = new List<string> { string.Empty };
        private string currentAspect = string.Empty;

        public int AspectCount => aspects.Count;

        public string CurrentAspect => currentAspect;

        /// <summary>Gives the current aspect from outside (a language provider); by default the model's own.</summary>
        public ICurrentAspectProvider CurrentAspectProvider { get => currentAspectProvider ??= new OwnAspectProvider(this); set => currentAspectProvider = value; }

        private ICurrentAspectProvider currentAspectProvider;

        private sealed class OwnAspectProvider(ModelApplicationBase model) : ICurrentAspectProvider
        {
            public string CurrentAspect { get => model.currentAspect; set => model.SetCurrentAspect(value); }
        }

        public IEnumerable<string> GetAspectNames() => aspects;

        public string GetAspect(int index) => aspects[index];

        public string GetCurrentAspectName() => CurrentAspectProvider?.CurrentAspect ?? currentAspect;

        public int GetCurrentAspectIndex() => aspects.IndexOf(GetCurrentAspectName());

        public void SetCurrentAspect(string aspect)
        {
            aspect ??= string.Empty;
            if (!aspects.Contains(aspect))
            {
                aspects.Add(aspect);
            }

            currentAspect = aspect;
        }
    }

    public interface ICurrentAspectProvider
    {
        string CurrentAspect { get; set; }
    }
}

namespace DevExpress.ExpressApp.Model.NodeGenerators
{
    using DevExpress.ExpressApp.Model.Core;

    public class ModelBOModelClassNodesGenerator : ModelNodesGeneratorBase
    {
    }

    public class ModelBOModelMemberNodesGenerator : ModelNodesGeneratorBase
    {
    }

    public class ModelViewsNodesGenerator : ModelNodesGeneratorBase
    {
    }

    public class ModelListViewColumnsNodesGenerator : ModelNodesGeneratorBase
    {
    }

    public class ModelDetailViewItemsNodesGenerator : ModelNodesGeneratorBase
    {
    }

    public class ModelActionsNodesGenerator : ModelNodesGeneratorBase
    {
    }
}

namespace DevExpress.ExpressApp.Model
{
    /// <summary>Calculates a model property's value from another node's property (a path from the node).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ModelValueCalculatorAttribute : Attribute
    {
        public ModelValueCalculatorAttribute(string linkValue)
        {
            LinkValue = linkValue;
        }

        public ModelValueCalculatorAttribute(string nodeExpression, string propertyName)
        {
            NodeExpression = nodeExpression;
            PropertyName = propertyName;
        }

        public ModelValueCalculatorAttribute(string nodeExpression, Type nodeType, string propertyName)
            : this(nodeExpression, propertyName)
        {
            NodeType = nodeType;
        }

        public string LinkValue { get; }

        public string NodeExpression { get; }

        public Type NodeType { get; }

        public string PropertyName { get; }
    }

    /// <summary>Whether a model property or node is shown: a calculator type deciding for each node.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Interface | AttributeTargets.Class)]
    public class ModelBrowsableAttribute : Attribute
    {
        public ModelBrowsableAttribute(bool visible)
        {
            Visible = visible;
        }

        public ModelBrowsableAttribute(Type visibilityCalculatorType)
        {
            VisibilityCalculatorType = visibilityCalculatorType;
            Visible = true;
        }

        public bool Visible { get; }

        public Type VisibilityCalculatorType { get; }
    }

    /// <summary>
    /// A bool value a type or member gives a model property (the Visible* attributes); as a plain marker, a bool model
    /// property whose value is exported to the user differences even when default.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ModelExportedBoolValueAttribute : Attribute
    {
        public ModelExportedBoolValueAttribute()
        {
        }

        protected ModelExportedBoolValueAttribute(bool value)
        {
            Value = value;
        }

        /// <summary>The value (a bool; null for a marker).</summary>
        public object Value { get; }
    }

    /// <summary>The property that is the node's id.</summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class KeyPropertyAttribute : Attribute
    {
        public KeyPropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }

    /// <summary>Decides whether a model property is visible for a node.</summary>
    public interface IModelIsVisible
    {
        bool IsVisible(IModelNode node, string propertyName);
    }

    public abstract class VisibilityCalculatorBase
    {
        /// <summary>The type info of the member a member view item node shows; null for other nodes.</summary>
        protected static DC.ITypeInfo GetTypeInfo(IModelNode node, string propertyName) =>
            (node as IModelCommonMemberViewItem)?.ModelMember?.MemberInfo?.MemberTypeInfo;
    }
}
