/*
 * Helpers over XAF type and member metadata and the application model: they choose which members
 * appear in detail, list and lookup list views, resolve associations and expansion, derive image
 * names and view ids, find model nodes and create property editors. The visible-member enumerators
 * walk the ElrivioTypeInfo's own members through a private filter, then append the filtered
 * members of each info extender, resolved on the owning type by a dotted path. Each filter
 * combines member flags with an attribute chain: the member's Elrivio attribute, then the standard
 * XAF attribute, then the Elrivio attribute on the member's type, then a default. The enumerators
 * use yield, so filtering only happens as results are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp.Model.Core;

namespace VELTETOR.Enterprise
{
    #region ModelStructureExtension

    public static class ModelStructureExtension
    {
        #region Public members

        public const string CZ_LANGUAGE_ASPECT_NAME = "cs";

        #endregion
        
        public static IEnumerable<ElrivioMemberInfo> GetVisibleMembersInDetailView(this DevExpress.ExpressApp.DC.ITypeInfo typeInfo)
        {
            // Falls back to the cache lookup when the type info is not already an ElrivioTypeInfo. A
            // null result there throws on GetMembers.
            ElrivioTypeInfo edftypeInfo = typeInfo as ElrivioTypeInfo ?? XpoCache.FindTypeInfo(typeInfo.Type);

            foreach (ElrivioMemberInfo memberInfo in edftypeInfo.GetMembers().Where(IsVisibleInDetailView))
            {
                yield return memberInfo;
            }

            // All info extender members are added after the owned type members
            foreach (ElrivioMemberInfo infoExtender in edftypeInfo.FindInfoExtenders())
            {
                foreach (ElrivioMemberInfo infoExtenderMemberInfo in infoExtender.MemberTypeInfo.GetMembers().Where(IsVisibleInDetailView))
                {
                    // The extender member is resolved by path on the owning type, e.g. extender
                    // "Address" and member "City" give "Address.City"; when nothing is found the
                    // member is left out.
                    ElrivioMemberInfo newMemberInfo = edftypeInfo.FindMember(infoExtender.Name + "." + infoExtenderMemberInfo.Name, false);
                    if (newMemberInfo != null)
                    {
                        yield return newMemberInfo;
                    }
                }
            }
        }

        /// <summary>
        /// List-view filter: hides lists except image byte arrays, services, info extenders and
        /// their owners, and the safe-delete members. Unlike the detail filter, it keeps
        /// CustomPropertiesJson, HasComments and HasDocuments. The cast to IMemberInfo selects the
        /// public attribute-chain overload rather than calling this method again.
        /// </summary>
        private static Boolean IsVisibleInListView(ElrivioMemberInfo memberInfo)
        {
            return memberInfo.IsVisible 
                && memberInfo.IsPublic
                && !memberInfo.Source.IsService
                && (!memberInfo.IsList || memberInfo.IsImage())
                && !memberInfo.IsInfoExtender
                && !memberInfo.IsInfoExtenderOwner
                && memberInfo.Name != nameof(IBaseSafeDeleting.DateSafelyDeleted)
                && memberInfo.Name != nameof(BusinessModelling.General.IPersistentObjectBase.IsDeleted)
                && IsVisibleInListView((IMemberInfo)memberInfo);
        }

        /// <summary>
        /// Lets byte-array image members pass the list exclusion in the view filters.
        /// </summary>
        public static Boolean IsImage(this ElrivioMemberInfo memberInfo)
        {
            return memberInfo.UnderlyingMemberType == typeof(byte[]) && memberInfo.HasAttribute<ElrivioImageEditorAttribute>();
        }
                     
        /// <summary>
        /// Detail-view filter; the final cast to IMemberInfo selects the public attribute-chain
        /// overload, not this method.
        /// </summary>
        private static Boolean IsVisibleInDetailView(ElrivioMemberInfo memberInfo)
        {
            return memberInfo.IsVisible
                && memberInfo.IsPublic
                && !memberInfo.Source.IsService
                && (!memberInfo.IsList || memberInfo.IsImage())
                && !memberInfo.IsInfoExtender
                && !memberInfo.IsInfoExtenderOwner
                && memberInfo.Name != nameof(IElrivioCustomAttributes.CustomPropertiesJson)
                && memberInfo.Name != nameof(IBaseSafeDeleting.DateSafelyDeleted)
                && memberInfo.Name != nameof(BusinessModelling.General.IPersistentObjectBase.IsDeleted)
                && memberInfo.Name != nameof(ICommentsSupported.HasComments)
                && memberInfo.Name != nameof(IDocumentsSupported.HasDocuments)
                && IsVisibleInDetailView((IMemberInfo)memberInfo);
        }

        /// <summary>
        /// modelMember may be null, and then no member is skipped in the loop below.
        /// </summary>
        public static IEnumerable<ElrivioMemberInfo> GetVisibleMembersInListView(this DevExpress.ExpressApp.DC.ITypeInfo typeInfo, DevExpress.ExpressApp.Model.IModelMember modelMember)
        {
            ElrivioTypeInfo edftypeInfo = typeInfo.ToElrivioTypeInfo();
            // The member on the other side of the association given by modelMember; it is left out
            // of the list so a one-to-one pair is shown only once.
            ElrivioMemberInfo associatedMemberInfo = modelMember?.MemberInfo?.ToElrivioMemberInfo(true)?.AssociatedMemberInfo;

            foreach (ElrivioMemberInfo memberInfo in edftypeInfo.GetMembers().Where(IsVisibleInListView))
            {
                // One-to-one & Part-of association contains one identical property, so display only one one-to-one association member
                if (memberInfo != associatedMemberInfo)
                {
                    yield return memberInfo;
                }
            }

            // All info extender members are added after the owned type members
            foreach (ElrivioMemberInfo infoExtender in edftypeInfo.FindInfoExtenders())
            {
                foreach (ElrivioMemberInfo infoExtenderMemberInfo in infoExtender.MemberTypeInfo.GetMembers().Where(IsVisibleInListView))
                {
                    ElrivioMemberInfo newMemberInfo = edftypeInfo.FindMember(infoExtender.Name + "." + infoExtenderMemberInfo.Name, false);
                    if (newMemberInfo != null)
                    {
                        yield return newMemberInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Stricter than the other enumerators: every list is excluded, images too, no info
        /// extender members are added, and IsVisibleInLookupView defaults to false, so only members
        /// opted in by an attribute appear.
        /// </summary>
        public static IEnumerable<ElrivioMemberInfo> GetVisibleMembersInLookupListView(this DevExpress.ExpressApp.DC.ITypeInfo typeInfo)
        {
            ElrivioTypeInfo edftypeInfo = typeInfo as ElrivioTypeInfo ?? XpoCache.FindTypeInfo(typeInfo.Type);

            foreach (ElrivioMemberInfo memberInfo in edftypeInfo.GetMembers().Where(i => i.IsVisible && i.IsPublic && !i.Source.IsService && !i.IsList && !i.IsInfoExtender && !i.IsInfoExtenderOwner && IsVisibleInLookupView(i)))
            {
                yield return memberInfo;
            }
        }

        /// <summary>
        /// Only DetailView and ListView are accepted; any other view type throws. Always expands in
        /// both, InListView only in list views, InDetailView only in detail views; without the
        /// attribute the result is false.
        /// </summary>
        public static Boolean IsExpandedMember(this IMemberInfo memberInfo, DevExpress.ExpressApp.ViewType viewType)
        {
            bool result = false;
            if (viewType != ViewType.DetailView && viewType != ViewType.ListView)
            {
                throw new NotSupportedException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Module_General_ModelStructureExtension_IsExpandedMember_SupportedTypes, ViewType.ListView.ToString(), ViewType.DetailView));
            }
            ExpandObjectMembersAttribute expandObjectMembersAttribute = memberInfo.FindAttribute<ExpandObjectMembersAttribute>();
            if (expandObjectMembersAttribute != null)
            {
                result = (expandObjectMembersAttribute.ExpandingMode == ExpandObjectMembers.Always || (viewType == ViewType.ListView && expandObjectMembersAttribute.ExpandingMode == ExpandObjectMembers.InListView) || (viewType == ViewType.DetailView && expandObjectMembersAttribute.ExpandingMode == ExpandObjectMembers.InDetailView));
            }
            return result;
        }

        public static Boolean IsSelfReference(this IMemberInfo memberInfo)
        {
            // True for a path member whose last segment is declared on the same type as the path's
            // owner; e.g. "Parent.Name" on a Node type, where Name is declared on Node, gives
            // true.
            return memberInfo != memberInfo.LastMember && memberInfo.LastMember != null && memberInfo.LastMember.Owner == memberInfo.Owner;
        }

        public static IMemberInfo GetAssociatedMemberInfo(this IMemberInfo memberInfo)
        {
            IMemberInfo result = null;
            // XAF's own association is used first; the one-to-one attribute is searched only when
            // it is null.
            if (memberInfo.AssociatedMemberInfo != null)
            {
                result = memberInfo.AssociatedMemberInfo;
            }
            if (result == null)
            {
                if (memberInfo.FindAttribute<OneToOneAssociationAttribute>() is OneToOneAssociationAttribute oneToOneAssociationAttribute)
                {
                    // Candidates are members of the member's type that point back to the declaring
                    // type of the last path segment, excluding the member itself, and carry the
                    // same association name. More than one match throws; no match gives null.
                    IMemberInfo[] matchingMembers = memberInfo.MemberTypeInfo.Members.Where((IMemberInfo i) => i.MemberTypeInfo == memberInfo.LastMember.Owner && i != memberInfo && i.HasOneToOneAssociationAttribute(oneToOneAssociationAttribute.AssociationName)).ToArray();
                    if (matchingMembers.Length > 1)
                    {
                        throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Module_General_ModelStructureExtension_GetAssociatedMemberInfo_CountException, memberInfo.MemberTypeInfo.FullName, oneToOneAssociationAttribute.AssociationName));
                    }
                    if (matchingMembers.Length != 0)
                    {
                        result = matchingMembers[0];
                    }
                }
            }
            return result;
        }

        private static bool HasOneToOneAssociationAttribute(this IMemberInfo memberInfo, string associationName)
        {
            OneToOneAssociationAttribute oneToOneAssociationAttribute = memberInfo.FindAttribute<OneToOneAssociationAttribute>();
            return oneToOneAssociationAttribute != null && oneToOneAssociationAttribute.AssociationName == associationName;
        }

        /// <summary>
        /// Returns the name of the model's current aspect, i.e. the language layer the model is
        /// showing.
        /// </summary>
        public static String GetCurrentAspectName(this ModelApplicationBase modelApplication) => modelApplication.GetAspect(modelApplication.GetCurrentAspectIndex());

        /// <summary>
        /// Same logic as the ITypeInfo overload below; this one is picked when the argument's
        /// static type is TypeInfo. Without the attribute, or with a blank value, type Customer
        /// gives "BO_Customer".
        /// </summary>
        public static string GetImageName(this DevExpress.ExpressApp.DC.TypeInfo typeInfo)
        {
            string commonImageName = null;
            ImageNameAttribute imageNameAttribute = typeInfo.FindAttribute<ImageNameAttribute>();
            if (imageNameAttribute != null)
            {
                commonImageName = imageNameAttribute.ImageName;
            }
            if (string.IsNullOrWhiteSpace(commonImageName))
            {
                commonImageName = "BO_" + typeInfo.Type.Name;
            }
            return commonImageName;
        }

        public static string GetImageName(this DevExpress.ExpressApp.DC.ITypeInfo typeInfo)
        {
            string commonImageName = null;
            ImageNameAttribute imageNameAttribute = typeInfo.FindAttribute<ImageNameAttribute>();
            if (imageNameAttribute != null)
            {
                commonImageName = imageNameAttribute.ImageName;
            }
            if (string.IsNullOrWhiteSpace(commonImageName))
            {
                commonImageName = "BO_" + typeInfo.Type.Name;
            }
            return commonImageName;
        }

        /// <summary>
        /// Climbs Parent links until it reaches an IModelDetailView, returning the node itself if
        /// it is one, and null once it passes the root.
        /// </summary>
        public static IModelDetailView FindParentDetailView(this IModelNode modelNode)
        {
            return modelNode == null ? null : ((modelNode as IModelDetailView) ?? modelNode.Parent.FindParentDetailView());
        }

        /// <summary>
        /// Looks the class up in the BO model by the member's owner type, then the member by name;
        /// when either is missing it throws, or returns null if throwExceptionIfNotFound is false.
        /// </summary>
        public static IModelMember GetModelMember(this DevExpress.ExpressApp.DC.IMemberInfo memberInfo, IModelNode node, bool throwExceptionIfNotFound = true)
        {
            IModelClass modelClass = node.Application.BOModel.GetClass(memberInfo.Owner.Type);
            if (modelClass == null)
            {
                if (throwExceptionIfNotFound)
                {
                    throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Module_General_ModelStructureExtension_GetModelMember_UnableToFindIModelClassItemForTypeInAM, memberInfo.Owner.Type.FullName));
                }
                return null;
            }
            IModelMember modelMember = modelClass.FindMember(memberInfo.Name);
            if (modelMember == null)
            {
                if (throwExceptionIfNotFound)
                {
                    throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Module_General_ModelStructureExtension_GetModelMember_UnableToFindMemberInBOOfSpecifiedTypeInAM, memberInfo.Name, modelClass.Name));
                }
                return null;
            }
            return modelMember;
        }

        /// <summary>
        /// Adds a property editor named after the member to the parent detail view's Items and
        /// binds the layout item to it. For a list member the nested list view is chosen by its
        /// composed id and is null when no such view exists. Without a parent detail view nothing
        /// changes and null is returned.
        /// </summary>
        public static IModelPropertyEditor CreatePropertyEditor(this IModelLayoutViewItem layoutViewItem, DevExpress.ExpressApp.DC.IMemberInfo member)
        {
            IModelPropertyEditor result = null;
            IModelDetailView modelDetailView = layoutViewItem.FindParentDetailView();
            if (modelDetailView != null)
            {
                IModelPropertyEditor modelPropertyEditor = result = modelDetailView.Items.AddNode<IModelPropertyEditor>(member.Name);
                modelPropertyEditor.PropertyName = member.Name;
                if (member.IsList)
                {
                    string nestedListViewId = layoutViewItem.Application.ComposeNestedListViewId(member);
                    modelPropertyEditor.View = modelPropertyEditor.Views.FirstOrDefault((IModelView i) => i.Id == nestedListViewId);
                }
                layoutViewItem.ViewItem = modelPropertyEditor;
            }
            return result;
        }

        /// <summary>
        /// For a path member the last segment's name is used; e.g. owner "Order" and member "Lines"
        /// give "Order_Lines_ListView".
        /// </summary>
        public static string ComposeNestedListViewId(this IModelApplication application, IMemberInfo member)
        {
            string name = ((member.LastMember != null) ? member.LastMember.Name : member.Name);
            return member.Owner.Name + "_" + name + "_ListView";
        }

        /// <summary>
        /// Returns null when baseInfo is null or the attribute is absent, which lets the caller's
        /// ?? chain fall through to the next source.
        /// </summary>
        private static bool? GetValue<T>(IBaseInfo baseInfo) where T : ModelExportedBoolValueAttribute
        {
            T val = baseInfo?.FindAttribute<T>();
            if (val != null)
            {
                return (bool)val.Value;
            }
            return null;
        }

        /// <summary>
        /// Precedence: the member's Elrivio attribute, then XAF's VisibleInDetailView on the
        /// member, then the Elrivio attribute on the member's type; true if none is set.
        /// </summary>
        public static Boolean IsVisibleInDetailView(this IMemberInfo memberInfo)
        {
            return GetValue<ElrivioVisibleInDetailViewAttribute>(memberInfo)
                ?? GetValue<VisibleInDetailViewAttribute>(memberInfo)
                ?? GetValue<ElrivioVisibleInDetailViewAttribute>(memberInfo.MemberTypeInfo)
                ?? true;
        }

        /// <summary>
        /// Same precedence as the detail-view check, using the list-view attributes; true if none
        /// is set.
        /// </summary>
        public static Boolean IsVisibleInListView(this IMemberInfo memberInfo)
        {
            return GetValue<ElrivioVisibleInListViewAttribute>(memberInfo)
                ?? GetValue<VisibleInListViewAttribute>(memberInfo)
                ?? GetValue<ElrivioVisibleInListViewAttribute>(memberInfo.MemberTypeInfo)
                ?? true;
        }

        /// <summary>
        /// Same precedence, but the default is false, so members are hidden in lookup views unless
        /// an attribute shows them.
        /// </summary>
        public static Boolean IsVisibleInLookupView(this IMemberInfo memberInfo)
        {
            return GetValue<ElrivioVisibleInLookupListViewAttribute>(memberInfo)
                ?? GetValue<VisibleInLookupListViewAttribute>(memberInfo)
                ?? GetValue<ElrivioVisibleInLookupListViewAttribute>(memberInfo.MemberTypeInfo)
                ?? false;
        }
    }

    #endregion
}
