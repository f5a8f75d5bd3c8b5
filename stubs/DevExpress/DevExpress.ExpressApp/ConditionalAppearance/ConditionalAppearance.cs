// Stands in for DevExpress.ExpressApp.ConditionalAppearance (appearance rules: which items of a view they change, in
// which context, under which criteria), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    /// <summary>The kind of view item a rule changes.</summary>
    public enum AppearanceItemType
    {
        ViewItem,
        LayoutItem
    }

    /// <summary>The contexts a rule applies in.</summary>
    public enum AppearanceContext
    {
        Any,
        AnyView,
        DetailView,
        ListView
    }

    /// <summary>An appearance rule a class declares.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public class AppearanceAttribute : Attribute
    {
        public AppearanceAttribute(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public string AppearanceItemType { get; set; } = nameof(ConditionalAppearance.AppearanceItemType.ViewItem);

        public string TargetItems { get; set; }

        public string Context { get; set; } = nameof(AppearanceContext.Any);

        public string Criteria { get; set; }

        public bool Enabled { get; set; } = true;

        public int Priority { get; set; }

        public ViewItemVisibility Visibility { get; set; }
    }

    /// <summary>An appearance rule node of the application model.</summary>
    public interface IModelAppearanceRule : IModelNode
    {
        string Id { get; set; }

        string TargetItems { get; set; }

        string Criteria { get; set; }

        string Method { get; set; }

        string Context { get; set; }

        string AppearanceItemType { get; set; }

        bool? Enabled { get; set; }

        ViewItemVisibility? Visibility { get; set; }

        int Priority { get; set; }

        System.Drawing.Color? FontColor { get; set; }

        System.Drawing.Color? BackColor { get; set; }

        DevExpress.Drawing.DXFontStyle? FontStyle { get; set; }
    }

    public interface IModelAppearanceRules : IModelNode, IModelList<IModelAppearanceRule>
    {
    }

    /// <summary>A class node that holds appearance rules.</summary>
    public interface IModelConditionalAppearance : IModelNode
    {
        IModelAppearanceRules AppearanceRules { get; }
    }
}

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    /// <summary>The conditional appearance module.</summary>
    public sealed class ConditionalAppearanceModule : ModuleBase
    {
    }

    /// <summary>
    /// Applies the appearance rules of the view's class to its items; the stand-in shows nothing, so it keeps the rules
    /// it read and reads them again when asked.
    /// </summary>
    public class AppearanceController : ViewController
    {
        private System.Collections.Generic.List<IModelAppearanceRule> rules;

        /// <summary>The rules of the view's class, read at first use after a reset.</summary>
        public System.Collections.Generic.IList<IModelAppearanceRule> Rules =>
            rules ??= ((View as ObjectView)?.ObjectTypeInfo == null ? null
                : Application?.Model?.BOModel.GetClass(((ObjectView)View).ObjectTypeInfo.Type) as IModelConditionalAppearance)?.AppearanceRules
                    .ToList() ?? new System.Collections.Generic.List<IModelAppearanceRule>();

        public void ResetRulesCache() => rules = null;

        /// <summary>Raised for an item the rules' appearance is applied to, so handlers can apply it themselves.</summary>
        public event System.EventHandler<ApplyAppearanceEventArgs> CustomApplyAppearance;

        protected virtual void OnCustomApplyAppearance(ApplyAppearanceEventArgs args) => CustomApplyAppearance?.Invoke(this, args);

        public void Refresh() => ResetRulesCache();
    }
}
