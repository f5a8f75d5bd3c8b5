/*
 * Caches the placeholder text shown in empty property editors, keyed by object type and property.
 * The text comes from model settings when any is set. Otherwise it is built from a localized verb,
 * the item caption and either a range or a type hint, and finally has tags stripped.
 * ClearModelDependentCache drops the cache so texts are rebuilt after model changes.
 */
using System;
using System.Collections.Generic;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win
{
    public static class WinXafCache
    {
        private static Dictionary<string, string> cachedNullText;

        /// <summary>
        /// Created on first use, and recreated after ClearModelDependentCache sets the field back
        /// to null.
        /// </summary>
        private static Dictionary<string, string> CachedNullText
        {
            get
            {
                if (cachedNullText == null)
                {
                    cachedNullText = new Dictionary<string, string>();
                }

                return cachedNullText;
            }
        }

        /// <summary>
        /// The key ignores the layout element, so the text first computed for, say,
        /// "Sales.Order_Customer" is reused for that property in every layout until the cache is
        /// cleared.
        /// </summary>
        public static string FindNullText(PropertyEditor propertyEditor, IModelViewLayoutElement modelLayoutElement)
        {
            string key = string.Format("{0}_{1}", propertyEditor.View.ObjectTypeInfo.Type.FullName, propertyEditor.PropertyName);
            if (CachedNullText.TryGetValue(key, out string value))
            {
                return value;
            }

            string nullTextResult = GetNullText(modelLayoutElement);

            CachedNullText[key] = nullTextResult;

            return nullTextResult;
        }

        /// <summary>
        /// Checks NullText in a fixed order: the layout item, then its property editor, then the
        /// editor's model member. The first non-empty value wins. Text is generated only when all
        /// three are empty and a model member is found.
        /// </summary>
        private static string GetNullText(IModelViewLayoutElement modelViewLayoutElement)
        {
            string nullText = null;

            if (modelViewLayoutElement != null)
            {
                IModelLayoutViewItem modelLayoutItem = modelViewLayoutElement as IModelLayoutViewItem;
                nullText = (modelLayoutItem as IModelMemberNullText)?.NullText;

                if (string.IsNullOrEmpty(nullText))
                {
                    IModelPropertyEditor modelViewItem = ((modelViewLayoutElement as IModelLayoutItem) as IModelLayoutViewItem)?.ViewItem as IModelPropertyEditor;
                    nullText = (modelViewItem as IModelMemberNullText)?.NullText;

                    if (string.IsNullOrEmpty(nullText) && modelViewItem != null)
                    {
                        nullText = (modelViewItem.ModelMember as IModelMemberNullText)?.NullText;

                        if (string.IsNullOrEmpty(nullText))
                        {
                            IModelMember modelMember = (modelLayoutItem?.ViewItem as IModelPropertyEditor)?.ModelMember;

                            if (modelMember != null)
                            {
                                // Falls back to a lookup by member name on the owner type when the
                                // model member info is not an ElrivioMemberInfo; the cast then yields
                                // null if the found member is of another type.
                                ElrivioMemberInfo memberInfo = (ElrivioMemberInfo)(modelMember.MemberInfo as ElrivioMemberInfo ?? XpoCache.FindTypeInfo(modelMember.MemberInfo.Owner.Type).FindMember(modelMember.Name, false));

                                string viewItemCaption = modelLayoutItem.ViewItem.Caption;
                                // The Fill_in resource is the default verb. Reference members
                                // switch to Choose, and aggregated one-to-one references switch to
                                // Create.
                                string prefix = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Fill_in;

                                Type memberType = modelMember.Type.GetSimpleType();
                                bool addType = false;

                                if (memberInfo != null)
                                {
                                    // Without member info, the decision falls back to checking
                                    // whether the simple member type derives from
                                    // ElrivioBaseObject or BaseNonPersistentClass.
                                    if (memberInfo?.MemberTypeInfo != null && (memberInfo.MemberTypeInfo.IsElrivioBaseObject || memberInfo.MemberTypeInfo.IsNonPersistentDomainComponent))
                                    {
                                        prefix = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Choose;
                                        addType = true;

                                        if (memberInfo.IsAggregated && memberInfo.OneToOneAssociationAttribute != null)
                                        {
                                            prefix = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Create;
                                        }
                                    }
                                }
                                else if (typeof(ElrivioBaseObject).IsAssignableFrom(memberType)
                                    || typeof(BaseNonPersistentClass).IsAssignableFrom(memberType))
                                {
                                    prefix = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Choose;
                                    addType = true;
                                }

                                // TimeSpan members get their own format with prefix and caption,
                                // and never a range or type hint.
                                if (memberType == typeof(TimeSpan))
                                {
                                    nullText = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_TimeSpanNullText, prefix, viewItemCaption);
                                }
                                else
                                {
                                    string rangeText = GetRangeText(modelLayoutItem.ViewItem as IModelViewMemberRangeSettings, memberType);

                                    // A range hint takes precedence over the type-bracket form,
                                    // even for reference members.
                                    if (!(string.IsNullOrWhiteSpace(rangeText)))
                                    {
                                        nullText = string.Format("{0} {1} {2}", prefix, viewItemCaption, rangeText);
                                    }
                                    else if (addType)
                                    {
                                        string langSpecificSeparator = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificSeparator;
                                        string langSpecificTypeLeftBracket = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificTypeLeftBracket;
                                        string langSpecificTypeRightBracket = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificTypeRightBracket;

                                        // The separator and brackets are localized resources, so
                                        // each language controls how the caption is wrapped after
                                        // the verb.
                                        nullText = $"{prefix}{langSpecificSeparator}{langSpecificTypeLeftBracket}{viewItemCaption}{langSpecificTypeRightBracket} ...";
                                    }
                                    else
                                    {
                                        nullText = prefix + " " + viewItemCaption + " ...";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every outcome has tags stripped. A null result, as when no model element is given,
            // becomes "...".
            return nullText?.StripTags() ?? "...";
        }

        /// <summary>
        /// Returns an empty string unless the view item has range settings and the member type has
        /// default limits in ModelSetup.NumericEditorLimits. Item1 is compared with MinValue and
        /// Item2 with MaxValue, as strings.
        /// </summary>
        private static string GetRangeText(IModelViewMemberRangeSettings viewItem, Type modelMemberType)
        {
            string text = "";

            if (viewItem != null && ModelSetup.NumericEditorLimits.TryGetValue(modelMemberType, out var numericEditorLimits))
            {
                string minValue = viewItem.MinValue;
                string maxValue = viewItem.MaxValue;

                // Both ends set and both different from the defaults give a from-to text. With
                // hypothetical defaults ("0", "100") and settings "5" and "50", this branch yields
                // the from-to text.
                if (!string.IsNullOrWhiteSpace(minValue) && !string.IsNullOrWhiteSpace(maxValue) && numericEditorLimits.Item1 != minValue && numericEditorLimits.Item2 != maxValue)
                {
                    text = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextFromTo, minValue, maxValue);
                }
                else if (string.IsNullOrWhiteSpace(minValue) || numericEditorLimits.Item1 == minValue)
                {
                    if (!string.IsNullOrWhiteSpace(maxValue) && numericEditorLimits.Item2 != maxValue)
                    {
                        text = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextUpTo, maxValue);
                    }
                }
                else if (string.IsNullOrWhiteSpace(maxValue) || numericEditorLimits.Item2 == maxValue)
                {
                    text = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextFrom, minValue);
                }
            }

            return text;
        }

        /// <summary>
        /// Setting the field to null lets the next lookup start with an empty dictionary,
        /// recomputing every text from the current model.
        /// </summary>
        public static void ClearModelDependentCache()
        {
            cachedNullText = null;
        }
    }
}
