/*
 * Restricts the types offered by a type-picking property editor using a
 * FilterTypePropertyEditorAttribute on the edited member. With PermissionMatrixTypesOnly, a type
 * is suitable only if it is in the security strategy's secured-type list. Otherwise it must be
 * assignable to the attribute's Type and, unless abstract types are included, must not be
 * abstract. Results are held in static caches shared by all instances until ResetCache clears
 * them. Without the attribute every type is suitable.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Localization;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    [PropertyEditor(typeof(Type), "ELRIVIO FilteredTypePropertyEditor", true)]
    public class FilteredTypePropertyEditor : TypePropertyEditor
    {
        /// <summary>
        /// Outer key is the attribute's Type; the inner map records, for each candidate type,
        /// whether it was found suitable.
        /// </summary>
        static Dictionary<Type, Dictionary<Type, bool>> cacheDict;
        static Type[] cachedSecuredTypes;

        static Dictionary<Type, Dictionary<Type, bool>> CachedDict
        {
            get
            {
                if (cacheDict == null)
                {
                    cacheDict = new();
                }
                return cacheDict;
            }
        }

        static Type[] CachedSecuredTypes
        {
            get
            {
                if (cachedSecuredTypes == null)
                {
                    // Computed once from the security strategy and reused until ResetCache.
                    cachedSecuredTypes = SecurityStrategy.GetSecuredTypes(null).ToArray();
                }
                return cachedSecuredTypes;
            }
        }

        /// <summary>
        /// Clears the inner maps, then the outer map, and drops both references. The next access
        /// rebuilds them lazily and recomputes every result.
        /// </summary>
        public static void ResetCache()
        {
            if (cacheDict != null)
            {
                cacheDict.Values.ForEach((i) => { i.Clear(); });
                cacheDict.Clear();
                cacheDict = null;
            }

            if (cachedSecuredTypes != null)
            {
                cachedSecuredTypes = null;
            }
        }

        IModelApplication modelApplication;

        FilterTypePropertyEditorAttribute filterTypePropertyEditorAttribute;

        /// <summary>
        /// Looked up on first use. When the member has no attribute the field stays null, so the
        /// lookup repeats on each access.
        /// </summary>
        private FilterTypePropertyEditorAttribute FilterTypePropertyEditorAttribute
        {
            get
            {
                if (filterTypePropertyEditorAttribute == null)
                {
                    filterTypePropertyEditorAttribute = Model.ModelMember.MemberInfo.FindAttribute<FilterTypePropertyEditorAttribute>();
                }
                return filterTypePropertyEditorAttribute;
            }
        }

        public FilteredTypePropertyEditor(Type objectType, IModelMemberViewItem model) :
            base(objectType, model)
        {
            modelApplication = (model as IModelNode).Application;
            // Throws when the model node has no Application.
            Guard.ArgumentNotNull((model as IModelNode).Application, "model.Application");
        }

        protected override bool IsSuitableType(Type type)
        {
            bool suitableType = true;
            // A null candidate type, or a member without the attribute, is treated as suitable.
            if (FilterTypePropertyEditorAttribute != null && type != null)
            {
                if (FilterTypePropertyEditorAttribute.PermissionMatrixTypesOnly)
                {
                    // A linear search over the cached secured-type array.
                    suitableType = CachedSecuredTypes.Contains(type);
                }
                else
                {
                    if (FilterTypePropertyEditorAttribute.Type == null)
                    {
                        // An attribute that sets neither PermissionMatrixTypesOnly nor Type is
                        // rejected here, at the first suitability check.
                        throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_FilteredTypePropertyEditor_IsSuitableType_InvalidType, Model.ModelMember.MemberInfo.Name, typeof(FilterTypePropertyEditorAttribute).Name));
                    }
                    Dictionary<Type, bool> suitableTypeDictionary;
                    if (!CachedDict.TryGetValue(FilterTypePropertyEditorAttribute.Type, out suitableTypeDictionary))
                    {
                        suitableTypeDictionary = new();
                        CachedDict.Add(FilterTypePropertyEditorAttribute.Type, suitableTypeDictionary);
                    }
                    if (suitableTypeDictionary.TryGetValue(type, out bool cachedTypeIsSuitable))
                    {
                        suitableType = cachedTypeIsSuitable;
                    }
                    else
                    {
                        // Example with Type = BaseEntity and IncludeAbstractTypes false: a
                        // concrete subclass is suitable, an abstract subclass is not, and an
                        // unrelated type is not. Each answer is stored, so later calls with the
                        // same pair come straight from the cache.
                        suitableType = FilterTypePropertyEditorAttribute.Type.IsAssignableFrom(type);
                        if (suitableType && !FilterTypePropertyEditorAttribute.IncludeAbstractTypes)
                        {
                            suitableType = !type.IsAbstract;
                        }
                        suitableTypeDictionary.Add(type, suitableType);
                    }
                }
            }
            return suitableType;
        }
    }
}
