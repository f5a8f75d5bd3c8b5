/*
 * Stores checklist selections as a semicolon-separated list of ObjectId values in a string
 * property found by name through XpoCache type info. GetCheckValue tests whether a modificator's
 * ObjectId is in that list. SetCheckValue adds or removes the id and then drops any ids no longer
 * present in the matching Available list property.
 */
using VELTETOR.Enterprise.BusinessModelling.UI.CheckList;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise;

public static class StringCheckObjectModificatorExtension
{
    public static bool GetCheckValue(
        this IStringCheckObjectModificator modificator,
        object sourceObject, string propertyName)
    {
        ElrivioArgumentException.ThrowIfNull(sourceObject, nameof(sourceObject));
        var value = XpoCache.FindTypeInfo(sourceObject.GetType()).FindMember(propertyName, false).GetValue(sourceObject) as string;
        // A null or non-string property value reads as unchecked.
        if (value == null)
        {
            return false;
        }
        // Matching is exact on whole entries. For example, the value "A;B" with ObjectId "B"
        // returns true, while the value "AB" returns false.
        return value.Split(';')?.Contains(modificator.ObjectId) ?? false;
    }

    public static void SetCheckValue(
        this IStringCheckObjectModificator modificator,
        bool value,
        object sourceObject, string propertyName)
    {
        ElrivioArgumentException.ThrowIfNull(sourceObject, nameof(sourceObject));
        var sourceType = XpoCache.FindTypeInfo(sourceObject.GetType());
        var property = sourceType.FindMember(propertyName, false);
        var originalValue = property.GetValue(sourceObject) as string;

        // The companion property must be named Available plus propertyName and hold a list whose
        // element type implements IStringCheckObjectModificator. Otherwise the call throws before
        // anything changes.
        var availableProperty = sourceType.FindMember("Available" + propertyName, false);
        if (availableProperty == null ||
            availableProperty.Source.ListElementType == null ||
            !typeof(IStringCheckObjectModificator).IsAssignableFrom(availableProperty.Source.ListElementType))
        {
            throw new InvalidOperationException(
                $"Zdrojovy objekt {sourceObject} musi mit vlastnost Available{propertyName}, ktera je typu IList kde jsou ulozeny objekty typu IStringCheckObjectModificator.");
        }

        if (String.IsNullOrWhiteSpace(originalValue))
        {
            originalValue = string.Empty;
        }
        List<String> wrapper = new List<string>();
        // Splitting an empty string gives one empty entry, so the list starts as [""]. The pruning
        // step below removes that entry unless some available ObjectId is itself empty.
        wrapper.AddRange(originalValue.Split(';'));

        bool isValueChanged = false;
        if (value)
        {
            if (!wrapper.Contains(modificator.ObjectId))
            {
                wrapper.Add(modificator.ObjectId);
                isValueChanged = true;
            }
        }
        else
        {
            if (wrapper.Contains(modificator.ObjectId))
            {
                wrapper.Remove(modificator.ObjectId);
                isValueChanged = true;
            }
        }

        // When the membership did not change, the property is left untouched and the Available
        // list is never read.
        if (isValueChanged)
        {
            var availableValue = availableProperty.GetValue(sourceObject) as IList;
            var originalList = availableValue.OfType<IStringCheckObjectModificator>().Select(x => x.ObjectId).ToList();
            // The id being checked is added to the allowed ids, so it survives pruning even if it
            // is not in the Available list.
            if (value) { originalList.Add(modificator.ObjectId); }

            //originalList has actual available values, wrapper has actual check values, here are cleared the wrapper values expiring in available values
            foreach (var id in wrapper.Where(x => !originalList.Contains(x)).ToArray())
            {
                wrapper.Remove(id);
            }

            // For example, with the value "A;X", available ids A and B, and B being checked, the
            // list becomes A, X, B. X is then pruned and "A;B" is written.
            originalValue = String.Join(";", wrapper);
            property.SetValue(sourceObject, originalValue);
        }
    }
}
