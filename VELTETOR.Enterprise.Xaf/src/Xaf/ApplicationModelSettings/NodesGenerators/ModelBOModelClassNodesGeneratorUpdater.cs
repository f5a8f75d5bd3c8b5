/*
 * Adjusts the generated business-object class nodes of an XAF application model. UpdateNode walks
 * every class in the BOModel node, turns its navigation item off, and then picks a handler by
 * namespace. Classes in VELTETOR namespaces get validation rules copied from rule attributes,
 * per-language title lists, an image name, appearance rules for locking, safe deleting,
 * permissions and ownership, a caption format and fixed default views. Classes in DevExpress
 * namespaces get only the caption format, rules built from attributes and colored permission-state
 * rules. Both handlers build appearance nodes through the same two rule builders.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Validation;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.NodesGenerators
{
    /// <summary>
    /// Bound to ModelBOModelClassNodesGenerator through the generic base, so UpdateNode receives
    /// the BOModel node once that generator has created its class nodes.
    /// </summary>
    public class ModelBOModelClassNodesGeneratorUpdater : ModelNodesGeneratorUpdater<ModelBOModelClassNodesGenerator>
    {
        /// <summary>
        /// Casts the node to IModelBOModel to enumerate its classes. Each class is handled on its
        /// own, so the order of classes does not change the result.
        /// </summary>
        public override void UpdateNode(ModelNode node)
        {
            // A direct cast: a null Application passes through as null, which
            // HandleVeltetorModelClass checks before it switches aspects.
            ModelApplicationBase application = (ModelApplicationBase)node.Application;

            foreach (IModelClass modelClass in (IModelBOModel)node)
            {
                DevExpress.ExpressApp.SystemModule.IModelClassNavigation navigationViewsModelClass = modelClass as DevExpress.ExpressApp.SystemModule.IModelClassNavigation;

                // Class nodes that lack the navigation extension are left as they are.
                if (navigationViewsModelClass != null)
                {
                    // Runs for every class before the namespace checks, so even classes that get
                    // no further processing lose their navigation item.
                    navigationViewsModelClass.IsNavigationItem = false;
                }

                // Only classes whose namespace starts with "VELTETOR" or "DevExpress" get further
                // processing. Classes from any other namespace are only hidden from navigation.
                if (modelClass.TypeInfo.Type.Namespace.StartsWith("VELTETOR"))
                {
                    this.HandleVeltetorModelClass(application, modelClass);
                }
                else if (modelClass.TypeInfo.Type.Namespace.StartsWith("DevExpress"))
                {
                    this.HandleDevExpressModelClass(modelClass);
                }
            }
        }

        /// <summary>
        /// Order of steps: validation rules, person titles, image, appearance rules, caption
        /// format, then default views. Later steps only write to their own properties, except the
        /// default-view blocks, which can overwrite one another.
        /// </summary>
        private void HandleVeltetorModelClass(ModelApplicationBase application, IModelClass modelClass)
        {
            // Runs before any other step and for every VELTETOR class, whether or not the node
            // supports conditional appearance.
            this.ProcessValidationRules(modelClass);

            Type type = modelClass.TypeInfo.Type;

            // PersonFullNameBuilder Titles
            if (application != null && typeof(IPersonFullNameBuilder).IsAssignableFrom(type) && !typeof(IPersonFullNameBuilder).IsAssignableFrom(type.BaseType))
            {
                // Runs only for the topmost type in a hierarchy that implements
                // IPersonFullNameBuilder, because a class whose base type already implements it is
                // skipped. The current aspect is saved here so the finally block can restore it.
                var currentAspect = application?.CurrentAspect;
                // Aspect names are the model's languages. A null or empty list skips the title
                // setup and leaves the aspect untouched.
                var supportedLanguages = application.GetAspectNames()?.ToArray();

                if (supportedLanguages != null && supportedLanguages.Length > 0)
                {
                    try
                    {
                        foreach (var lang in supportedLanguages)
                        {
                            // Switching the aspect first makes each PredefinedValues assignment
                            // land in that language's layer, so every language keeps its own title
                            // list.
                            application.SetCurrentAspect(lang);
                            IPersonSupportedTitle titles = PersonExtension.GetPersonTitles(lang, LocalizationMode.FemaleMale);

                            // OwnMembers holds only the members this class declares, so a class
                            // without TitleBeforeName is left unchanged.
                            var modelMemberBefore = modelClass.OwnMembers["TitleBeforeName"];
                            if (modelMemberBefore != null)
                            {
                                // Titles are joined with semicolons, for example ["A", "B"]
                                // becomes "A;B".
                                modelMemberBefore.PredefinedValues = string.Join(";", titles.SupportedTitlesBeforeName);
                            }

                            var modelMemberAfter = modelClass.OwnMembers["TitleAfterName"];
                            if (modelMemberAfter != null)
                            {
                                modelMemberAfter.PredefinedValues = string.Join(";", titles.SupportedTitlesAfterName);
                            }
                        }
                    }
                    finally
                    {
                        // Restores the saved aspect even when a title lookup throws. Without this
                        // step the model would stay on the last language in the loop.
                        application.SetCurrentAspect(currentAspect);
                    }
                }
            }

            string imageName = null;

            // Matches SystemSetup and every type derived from it, so all of them share one fixed
            // image.
            if (typeof(SystemSetup).IsAssignableFrom(modelClass.TypeInfo.Type))
            {
                imageName = "BO_Configuration";
            }
            else
            {
                // A leading "Elrivio" is stripped from the type name, so ElrivioPerson gets the image
                // "BO_Person" and Invoice gets "BO_Invoice".
                var correctName = type.Name.StartsWith("Elrivio") ? type.Name.Substring(3) : type.Name;
                imageName = $"BO_{correctName}";
            }

            if (!string.IsNullOrWhiteSpace(imageName))
            {
                modelClass.ImageName = imageName;
            }

            // Appearance rules are added only when the class node carries the
            // conditional-appearance extension.
            IModelConditionalAppearance modelConditionalAppearance = modelClass as IModelConditionalAppearance;
            if (modelConditionalAppearance != null)
            {
                if (modelClass.TypeInfo.Implements<IBaseObjectLocking>())
                {
                    // The node id includes the type name, for example "Order -
                    // IBaseObjectLocking", so each locking class gets its own rule.
                    var modelAppearanceRuleLock = modelConditionalAppearance.AppearanceRules.AddNode<IModelAppearanceRule>($"{type.Name} - IBaseObjectLocking");
                    // In an appearance rule, Enabled = false disables the target editors once the
                    // criteria match. It does not switch the rule off.
                    modelAppearanceRuleLock.Enabled = false;
                    // IsExactType keeps the rule from matching instances of derived types. Those
                    // types get their own rule with their own unlocked properties.
                    modelAppearanceRuleLock.Criteria = $"IsExactType(this, '{type.FullName}') AND IsLocked(this)";
                    // Unlocked property names are joined with semicolons, for example Note and
                    // Status give "Note;Status". No unlocked properties gives an empty string.
                    string unlockedProperties = string.Join(";", ElrivioBaseObject.GetUnlockedProperties(modelClass.TypeInfo.Type).Select(x => x.Source.Name));
                    if (String.IsNullOrWhiteSpace(unlockedProperties))
                    {
                        // A leading "*" followed by names targets every item except the listed
                        // ones, so IsLocked stays editable on a locked object.
                        modelAppearanceRuleLock.TargetItems = "*;IsLocked";
                    }
                    else
                    {
                        // With Note and Status unlocked this becomes "*;IsLocked;Note;Status",
                        // leaving those two editable while everything else is disabled.
                        modelAppearanceRuleLock.TargetItems = "*;IsLocked;" + unlockedProperties;
                    }
                }

                if (modelClass.TypeInfo.Implements<IBaseSafeDeleting>())
                {
                    // Safe-deleted objects get two rules: gray strikeout text in list views and
                    // disabled items in detail views.
                    var modelAppearanceRuleSafeDeletedDarkGrayStrikeoutFormFont = modelConditionalAppearance.AppearanceRules.AddNode<IModelAppearanceRule>("IBaseSafeDeleting - DarkGray font and strikeout font style in ListView");

                    modelAppearanceRuleSafeDeletedDarkGrayStrikeoutFormFont.TargetItems = "*";
                    modelAppearanceRuleSafeDeletedDarkGrayStrikeoutFormFont.FontColor = System.Drawing.Color.DarkGray;
                    modelAppearanceRuleSafeDeletedDarkGrayStrikeoutFormFont.FontStyle = DevExpress.Drawing.DXFontStyle.Strikeout;
                    // An object counts as safely deleted as soon as DateSafelyDeleted has a value.
                    modelAppearanceRuleSafeDeletedDarkGrayStrikeoutFormFont.Criteria = $"{nameof(IBaseSafeDeleting.DateSafelyDeleted)} IS NOT NULL";
                    modelAppearanceRuleSafeDeletedDarkGrayStrikeoutFormFont.Context = AppearanceContext.ListView.ToString();
                    modelAppearanceRuleSafeDeletedDarkGrayStrikeoutFormFont.Enabled = true;

                    var modelAppearanceRuleSafeDeletedDisabletems = modelConditionalAppearance.AppearanceRules.AddNode<IModelAppearanceRule>($"IBaseSafeDeleting - Disabled items in DetailView");
                    modelAppearanceRuleSafeDeletedDisabletems.TargetItems = "*";
                    modelAppearanceRuleSafeDeletedDisabletems.Criteria = $"{nameof(IBaseSafeDeleting.DateSafelyDeleted)} IS NOT NULL";
                    modelAppearanceRuleSafeDeletedDisabletems.Context = AppearanceContext.DetailView.ToString();
                    // Enabled = false disables every item of a detail view showing a deleted
                    // object.
                    modelAppearanceRuleSafeDeletedDisabletems.Enabled = false;
                }

                // An exact type comparison, so subclasses of TypePermissionMatrixItem get no state
                // coloring here.
                if (modelClass.TypeInfo.Type == typeof(TypePermissionMatrixItem))
                {
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, modelClass.TypeInfo.Type, nameof(TypePermissionMatrixItem.CreateState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, modelClass.TypeInfo.Type, nameof(TypePermissionMatrixItem.DeleteState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, modelClass.TypeInfo.Type, nameof(TypePermissionMatrixItem.NavigateState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, modelClass.TypeInfo.Type, nameof(TypePermissionMatrixItem.ReadState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, modelClass.TypeInfo.Type, nameof(TypePermissionMatrixItem.WriteState));
                }

                if (modelClass.TypeInfo.Implements<IObjectUserOwner>())
                {
                    var modelAppearanceRuleUserOwnedObject = modelConditionalAppearance.AppearanceRules.AddNode<IModelAppearanceRule>("IUserOwnedObject - Disabled items");
                    modelAppearanceRuleUserOwnedObject.TargetItems = "*";
                    // CurrentUserId and IsCurrentUserAdministrator are evaluated at runtime, so
                    // the items are disabled in any view unless the current user owns the object
                    // or is an administrator.
                    modelAppearanceRuleUserOwnedObject.Criteria = "ObjectOwner.Id != CurrentUserId() AND IsCurrentUserAdministrator() = False";
                    modelAppearanceRuleUserOwnedObject.Context = AppearanceContext.Any.ToString();
                    modelAppearanceRuleUserOwnedObject.Enabled = false;
                }

                // Rules from AppearanceRule attributes are added after the built-in rules above.
                this.CreateAppearanceRulesFromModel(modelClass, modelConditionalAppearance);
            }

            // Fills in only an empty caption format, so a value set earlier is kept. It also needs
            // a member named Name to exist.
            if (string.IsNullOrWhiteSpace(modelClass.ObjectCaptionFormat))
            {
                if (modelClass.TypeInfo.FindMember("Name") != null)
                {
                    modelClass.ObjectCaptionFormat = "{0:Name}";
                }
            }

            // DocumentLink
            if (modelClass.TypeInfo.Implements<IDocumentLink>())
            {
                // These three checks are independent. A type that implements more than one of
                // IDocumentLink, IVisibilityLink and IComment ends up with the views of the last
                // matching block, with Comment taking precedence.
                modelClass.DefaultDetailView = (DevExpress.ExpressApp.Model.IModelDetailView)modelClass.Application.Views["DocumentLink_DetailView"];
                modelClass.DefaultListView = (DevExpress.ExpressApp.Model.IModelListView)modelClass.Application.Views["DocumentLink_ListView"];
                modelClass.DefaultLookupListView = (DevExpress.ExpressApp.Model.IModelListView)modelClass.Application.Views["DocumentLink_LookupListView"];
            }

            // VisibilityLink
            if (modelClass.TypeInfo.Implements<IVisibilityLink>())
            {
                modelClass.DefaultDetailView = (DevExpress.ExpressApp.Model.IModelDetailView)modelClass.Application.Views["VisibilityLink_DetailView"];
                modelClass.DefaultListView = (DevExpress.ExpressApp.Model.IModelListView)modelClass.Application.Views["VisibilityLink_ListView"];
                modelClass.DefaultLookupListView = (DevExpress.ExpressApp.Model.IModelListView)modelClass.Application.Views["VisibilityLink_LookupListView"];
            }

            // Comment
            if (modelClass.TypeInfo.Implements<IComment>())
            {
                modelClass.DefaultDetailView = (DevExpress.ExpressApp.Model.IModelDetailView)modelClass.Application.Views["Comment_DetailView"];
                modelClass.DefaultListView = (DevExpress.ExpressApp.Model.IModelListView)modelClass.Application.Views["Comment_ListView"];
                modelClass.DefaultLookupListView = (DevExpress.ExpressApp.Model.IModelListView)modelClass.Application.Views["Comment_LookupListView"];
            }
        }

        /// <summary>
        /// DevExpress classes get no validation rules, titles, images or default views. Their
        /// navigation item was already turned off in UpdateNode.
        /// </summary>
        private void HandleDevExpressModelClass(IModelClass modelClass)
        {
            Type type = modelClass.TypeInfo.Type;

            if (string.IsNullOrWhiteSpace(modelClass.ObjectCaptionFormat))
            {
                if (modelClass.TypeInfo.FindMember("Name") != null)
                {
                    modelClass.ObjectCaptionFormat = "{0:Name}";
                }
            }

            IModelConditionalAppearance modelConditionalAppearance = modelClass as IModelConditionalAppearance;
            if (modelConditionalAppearance != null)
            {
                // Attribute rules are added before the permission rules here, which is the reverse
                // of the VELTETOR path.
                this.CreateAppearanceRulesFromModel(modelClass, modelConditionalAppearance);

                // Exact type checks chained with else-if, because a type can equal at most one of
                // these classes.
                if (type == typeof(PermissionPolicyTypePermissionsObject))
                {
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyTypePermissionsObject.CreateState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyTypePermissionsObject.DeleteState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyTypePermissionsObject.NavigateState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyTypePermissionsObject.ReadState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyTypePermissionsObject.WriteState));
                }
                else if (type == typeof(PermissionPolicyMemberPermissionsObject))
                {
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyMemberPermissionsObject.ReadState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyMemberPermissionsObject.WriteState));
                }
                else if (type == typeof(PermissionPolicyObjectPermissionsObject))
                {
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyObjectPermissionsObject.DeleteState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyObjectPermissionsObject.ReadState));
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyObjectPermissionsObject.WriteState));
                }
                else if (type == typeof(PermissionPolicyNavigationPermissionsObject))
                {
                    this.CreateSecurityAppearanceRule(modelConditionalAppearance, type, nameof(PermissionPolicyNavigationPermissionsObject.NavigateState));
                }
            }
        }

        /// <summary>
        /// Adds two rules per state property: dark green bold text when the value is 1 and dark red
        /// bold text when it is 0. Any other value keeps the default look. For ReadState on
        /// TypePermissionMatrixItem the ids are "TypePermissionMatrixItem - Color_Allow_ReadState"
        /// and "TypePermissionMatrixItem - Color_Deny_ReadState".
        /// </summary>
        private void CreateSecurityAppearanceRule(IModelConditionalAppearance model, Type classType, string statePropertyName)
        {
            var permissionTrueRule = model.AppearanceRules.AddNode<IModelAppearanceRule>($"{classType.Name} - Color_Allow_{statePropertyName}");
            permissionTrueRule.FontColor = System.Drawing.Color.DarkGreen;
            permissionTrueRule.FontStyle = DevExpress.Drawing.DXFontStyle.Bold;
            permissionTrueRule.Criteria = $"{statePropertyName} = 1";
            // Targets only the state property itself, so only that column or editor is colored.
            permissionTrueRule.TargetItems = statePropertyName;
            var permissionFalseRule = model.AppearanceRules.AddNode<IModelAppearanceRule>($"{classType.Name} - Color_Deny_{statePropertyName}");
            permissionFalseRule.FontColor = System.Drawing.Color.DarkRed;
            permissionFalseRule.FontStyle = DevExpress.Drawing.DXFontStyle.Bold;
            permissionFalseRule.Criteria = $"{statePropertyName} = 0";
            permissionFalseRule.TargetItems = statePropertyName;
        }

        private void CreateAppearanceRulesFromModel(IModelClass modelClass, IModelConditionalAppearance appearanceModel)
        {
            ITypeInfo typeInfo = modelClass.TypeInfo;

            AppearanceRuleAttribute[] attributes = typeInfo.FindAttributes<AppearanceRuleAttribute>().ToArray();
            // A type without AppearanceRule attributes adds no nodes.
            if (attributes.Length != 0)
            {
                // Sorting by Id makes the order of the added nodes independent of the order in
                // which attributes are found.
                AppearanceRuleAttribute[] sortedAttributes = attributes.OrderBy((AppearanceRuleAttribute x) => x.Id).ToArray();
                foreach (AppearanceRuleAttribute attribute in sortedAttributes)
                {
                    this.CreateAppearanceFromAttribute(appearanceModel, attribute, typeInfo);
                }
            }
        }

        private void CreateAppearanceFromAttribute(IModelConditionalAppearance model, AppearanceRuleAttribute attribute, ITypeInfo typeInfo)
        {
            // The Id becomes part of the node name, so a missing or blank Id stops model
            // generation with an exception.
            if (string.IsNullOrWhiteSpace(attribute.Id))
            {
                throw new InvalidOperationException($"Attribute AppearanceRule in the type '{typeInfo.Type}' has empty ID!");
            }

            // The node id is "TypeName - Id", for example "Invoice - Overdue".
            var modelAppearanceRule = model.AppearanceRules.AddNode<IModelAppearanceRule>($"{typeInfo.Type.Name} - {attribute.Id}");
            modelAppearanceRule.AppearanceItemType = attribute.ItemType.ToString();
            modelAppearanceRule.Criteria = attribute.Criteria;
            modelAppearanceRule.Method = attribute.Method;
            modelAppearanceRule.Context = attribute.Context;
            modelAppearanceRule.TargetItems = attribute.TargetItems;
            modelAppearanceRule.Priority = attribute.Priority;
            // Visibility and FontStyle are copied only when the attribute opts out of the
            // defaults. Otherwise the rule keeps the model's default value.
            if (!attribute.UseDefaultVisibility)
            {
                modelAppearanceRule.Visibility = attribute.Visibility;
            }

            if (!attribute.UseDefaultFontStyle)
            {
                modelAppearanceRule.FontStyle = attribute.FontStyle;
            }

            // Enabled is tri-state: Default leaves the model value as it is, while True or False
            // set it explicitly.
            if (attribute.Enabled != DefaultBoolean.Default)
            {
                modelAppearanceRule.Enabled = attribute.Enabled == DefaultBoolean.True;
            }

            // ColorConverter accepts color names such as "Red", hex values such as "#FF0000" and
            // "R,G,B" triples. Blank strings skip the color.
            var colorConverter = new System.Drawing.ColorConverter();

            try
            {
                if (!string.IsNullOrWhiteSpace(attribute.BackColor))
                {
                    modelAppearanceRule.BackColor = (System.Drawing.Color)colorConverter.ConvertFromString(attribute.BackColor);
                }
            }
            catch (Exception ex)
            {
                // A failed conversion is rethrown with the type name and rule id, so the faulty
                // attribute can be found.
                throw new InvalidOperationException($"AppearanceRule in the type '{typeInfo.Type.Name}' has invalid back color format! Rule ID: {attribute.Id}", ex);
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(attribute.FontColor))
                {
                    modelAppearanceRule.FontColor = (System.Drawing.Color)colorConverter.ConvertFromString(attribute.FontColor);
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"AppearanceRule in the type '{typeInfo.Type.Name}' has invalid font color format! Rule ID: {attribute.Id}", ex);
            }
        }

        /// <summary>
        /// Collects rule attributes declared on the class itself, then on each of its own members.
        /// Passing false leaves out attributes inherited from base types. Members without
        /// MemberInfo are skipped.
        /// </summary>
        private void ProcessValidationRules(IModelClass modelClass)
        {
            ITypeInfo typeInfo = modelClass.TypeInfo;
            this.AddValidationRulesFromAttributes(modelClass, typeInfo.FindAttributes<RuleBaseAttribute>(false));
            foreach (IModelMember modelMember in modelClass.OwnMembers)
            {
                if (modelMember.MemberInfo != null)
                {
                    this.AddValidationRulesFromAttributes(modelClass, modelMember.MemberInfo.FindAttributes<RuleBaseAttribute>(false));
                }
            }
        }

        private void AddValidationRulesFromAttributes(IModelClass modelClass, IEnumerable<RuleBaseAttribute> validationRulesAttributes)
        {
            // The class node must be extended with IElrivioModelClass. Otherwise this cast throws.
            var modelElrivioClass = (IElrivioModelClass)modelClass;
            foreach (RuleBaseAttribute ruleBaseAttribute in validationRulesAttributes)
            {
                IRuleBaseProperties ruleBaseProperties = ruleBaseAttribute;
                // An existing node with the same Id is reused, so attributes that share an Id
                // update one rule instead of adding a duplicate.
                IModelValidationRule modelRule = modelElrivioClass.ValidationRules.GetNode(ruleBaseProperties.Id) as IModelValidationRule;
                if (modelRule == null)
                {
                    modelRule = modelElrivioClass.ValidationRules.AddNode<IModelValidationRule>(ruleBaseProperties.Id);
                }
                modelRule.Type = ruleBaseAttribute.GetType().Name.TrimEnd("Attribute");
                string customMessageTemplate = ruleBaseProperties.CustomMessageTemplate;
                // Overwritten on each pass: when the attribute has no custom template, a template
                // already on a reused node is cleared to null.
                modelRule.MessageTemplate = ((customMessageTemplate != null) ? customMessageTemplate : null);
            }
        }
    }
}
